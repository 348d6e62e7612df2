using Welletec.Avalonia;
using Welletec.Calculations.Web;
using Welletec.Calculations.Web.DataModels;
using System;
using System.Linq;

namespace Welletec.Calculations.UI;

/// <summary>
/// Элемент списка параметров расчёта. Параметр, принадлежащий другому (родительскому) расчёту,
/// считается унаследованным.
/// </summary>
internal class CalculationParameterViewModel : ViewModelBase
{
    private readonly CalculationDto _Calculation;
    private ParameterDto _DataSource;

    public CalculationParameterViewModel(ParameterDto dataSource, CalculationDto calculation, ExecutionContext context)
    {
        _DataSource = dataSource;
        _Calculation = calculation;
    }

    public Guid Id => _DataSource.Id;

    public string Designation => _DataSource.Designation;

    public string Name => _DataSource.Name;

    public string Description => _DataSource.Description;

    public bool IsVisible => _DataSource.IsVisible;

    public int OrderStep => _DataSource.OrderStep;

    public ValueSourceType ValueSourceType => _DataSource.ValueSource.Type;

    public ParameterValueType ValueType => _DataSource.ValueType;

    public bool IsInherited => _DataSource.CalculationId != _Calculation.Id;

    /// <summary>
    /// Путь к расчёту, которому принадлежит параметр (для унаследованных параметров).
    /// </summary>
    public string Path => IsInherited && _DataSource.Path != null ? string.Join(" / ", _DataSource.Path.Select(item => item.Name)) : string.Empty;

    public ParameterDto ToParameter() => _DataSource;

    /// <summary>
    /// Заменяет данные параметра и оповещает об изменении всех свойств.
    /// </summary>
    public void ApplyParameterData(ParameterDto parameter)
    {
        _DataSource = parameter;
        foreach (var name in new[] { nameof(Designation), nameof(Name), nameof(Description), nameof(IsVisible), nameof(OrderStep), nameof(ValueSourceType), nameof(ValueType), nameof(IsInherited), nameof(Path) })
            OnPropertyChanged(name);
    }
}
