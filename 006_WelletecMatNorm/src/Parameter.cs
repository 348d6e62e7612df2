using System;
using System.ComponentModel;
using Welletec.Calculations.Web;
using Welletec.Collections;
using Welletec.Localizing;
using Welletec.ObjectModel.Validation.Rules;
using Welletec.Observation;
using Welletec.ObjectModel;
using Welletec.Extensions;
using Welletec.ObjectModel.Validation;
using Welletec.Localizing.Validation;
using Welletec.MatNorm.DataModels;
using Welletec.Measurements;

namespace Welletec.MatNorm;

/// <summary>
/// Параметр вычислений.
/// </summary>
public class Parameter : DocumentElement
{
    /// <summary>
    /// Инициализирует экземпляр класса.
    /// </summary>
    /// <param name="data">Объект, содержащий информацию об 
    /// параметре вычислений.</param>
    /// <param name="calc">Вычисление, содержащее данный параметр.</param>
    internal Parameter(ParameterDto data, Calculation calc) :
        base(calc.Document, DocumentElementState.Normal)
    {
        Calculation = calc;
        Id = data.Id;
        Type = data.Type;
        Name = data.Name;
        Designation = data.Designation;
        Description = data.Description;
        OrderStep = data.OrderStep;
        IsVisible = data.IsVisible;
        ValueSource = data.ValueSource;
        // This dispatches on the Type tag, not on the runtime class. A tag that disagrees with the
        // object throws InvalidCastException at the cast, and a null Value throws
        // NullReferenceException.
        switch (data.Value.Type)
        {
            case ParameterValueType.Double:
                Value = new DoubleParameterValue((DoubleParameterValueDto)data.Value, this);
                break;

            case ParameterValueType.String:
                Value = new StringParameterValue((StringParameterValueDto)data.Value, this);
                break;

            case ParameterValueType.Boolean:
                Value = new BooleanParameterValue((BooleanParameterValueDto)data.Value, this);
                break;

            default:
                // Any tag without a matching case ends construction here.
                throw new ArgumentException("Тип значения параметра не поддерживается.");
        }

        // Constant and table-size parameters are forced read-only whatever IsReadOnly the DTO
        // carried; other parameter types keep the DTO's flag.
        switch (Type)
        {
            case ParameterType.Constant:
            case ParameterType.TableWidth:
            case ParameterType.TableHeight:
                Value.IsReadOnly = true;
                break;
        }

        // This is subscribed last, so the read-only assignment above never reaches
        // OnValuePropertyChanged and cannot mark a new parameter as Changed.
        Value.PropertyChanged += OnValuePropertyChanged;
    }

    /// <summary>
    /// Возвращает вычисление, содержащее текущий параметр.
    /// </summary>
    public Calculation Calculation { get; }

    /// <summary>
    /// Возвращает идентификатор параметра вычислений.
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Возвращает тип параметра.
    /// </summary>
    public ParameterType Type { get; }

    /// <summary>
    /// Возвращает обозначение параметра_
    /// уникально в пределах одного решения.
    /// </summary>
    public string Designation { get; }

    /// <summary>
    /// Возвращает имя параметра.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Возвращает описание параметра
    /// </summary>
    public string? Description { get; }

    /// <summary>
    /// Возвращает порядковый номер параметра
    /// в интерфейсе.
    /// </summary>
    public int OrderStep { get; }

    /// <summary>
    /// Возвращает признак видимости параметра
    /// в пользовательском интерфейсе.
    /// </summary>
    public bool IsVisible { get; }

    /// <summary>
    /// Возвращает источник значения.
    /// </summary>
    public string? ValueSource { get; }

    /// <summary>
    /// Возвращает значение.
    /// </summary>
    public ParameterValue Value { get; private set; }

    /// <summary>
    /// Возвращает копию текущего экземпляра.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public ParameterDto ToDto()
    {
        return new ParameterDto
        {
            Id = Id,
            Type = Type,
            Name = Name,
            Designation = Designation,
            Description = Description,
            OrderStep = OrderStep,
            IsVisible = IsVisible,
            ValueSource = ValueSource,
            Value = Value.ToDto()
        };
    }

    /// <summary>
    /// Вызывается при изменении свойства 
    /// <see cref="DocumentElement.State"/>.
    /// </summary>
    protected override void OnStateChangedOverride()
    {
        // Only Changed is passed up to the calculation; moving to any other state leaves the
        // calculation's state as it is.
        if (State == DocumentElementState.Changed)
        {
            Calculation.SetState(State);
        }
    }

    /// <summary>
    /// Вызывается при изменении свойства 
    /// <see cref="ParameterValue"/>.
    /// </summary>
    /// <param name="sender">Объект, породивший событие.</param>
    /// <param name="args">Объект, созержащий информацию о событии.</param>
    private void OnValuePropertyChanged(object? sender, PropertyChangedEventArgs args)
    {
        // The calculation is told about the value first. SetState then marks this parameter as
        // Changed, and through OnStateChangedOverride the calculation as well.
        Calculation.OnParameterValueChanged(this);
        SetState(DocumentElementState.Changed);
    }
}
