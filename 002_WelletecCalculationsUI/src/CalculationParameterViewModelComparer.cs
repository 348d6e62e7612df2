using System;
using System.Collections;
using System.Collections.Generic;

namespace Welletec.Calculations.UI;

/// <summary>
/// Упорядочивает параметры расчёта: по типу источника значения, унаследованные перед собственными,
/// затем по порядковому номеру и обозначению.
/// </summary>
internal class CalculationParameterViewModelComparer : IComparer<CalculationParameterViewModel>, IComparer
{
    /// <inheritdoc/>
    public int Compare(CalculationParameterViewModel? x, CalculationParameterViewModel? y)
    {
        ArgumentNullException.ThrowIfNull(x, nameof(x));
        ArgumentNullException.ThrowIfNull(y, nameof(y));
        if (x.ValueSourceType != y.ValueSourceType)
            return x.ValueSourceType.CompareTo(y.ValueSourceType);
        if (x.IsInherited != y.IsInherited)
            return x.IsInherited ? -1 : 1;
        if (x.OrderStep != y.OrderStep)
            return x.OrderStep.CompareTo(y.OrderStep);
        return string.Compare(x.Designation, y.Designation, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <inheritdoc/>
    public int Compare(object? x, object? y)
    {
        return Compare(x as CalculationParameterViewModel, y as CalculationParameterViewModel);
    }
}
