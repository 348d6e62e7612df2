using System;
using System.Collections;
using System.Collections.Generic;

namespace Welletec.Calculations.UI;

/// <summary>
/// Упорядочивает элементы дерева расчётов: группы перед расчётами, затем по имени.
/// </summary>
internal class CalculationsTreeItemViewModelComparer : IComparer<CalculationsTreeItemViewModel>, IComparer
{
    /// <inheritdoc/>
    public int Compare(CalculationsTreeItemViewModel? x, CalculationsTreeItemViewModel? y)
    {
        ArgumentNullException.ThrowIfNull(x, nameof(x));
        ArgumentNullException.ThrowIfNull(y, nameof(y));
        if (x.IsFinal != y.IsFinal)
            return x.IsFinal ? 1 : -1;
        return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
    }

    /// <inheritdoc/>
    public int Compare(object? x, object? y)
    {
        return Compare(x as CalculationsTreeItemViewModel, y as CalculationsTreeItemViewModel);
    }
}
