using System;
using System.Text.Json.Serialization;
using System.Threading.RateLimiting;
using Welletec.Extensions;
using Welletec.Localizing;

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Объект содержащий информацию о параметре вычислений.
/// </summary>
public class ParameterDto : DocumentElementDto
{
    /// <summary>
    /// Возвращает или задает тип параметра.
    /// </summary>
    public ParameterType Type { get; set; }

    /// <summary>
    /// Возвращает или задает обозначение параметра_
    /// уникально в пределах одного решения.
    /// </summary>
    public string Designation { get; set; }

    /// <summary>
    /// Возвращает или задает описание параметра
    /// </summary>
    public string? Description { get; set; }
    
    /// <summary>
    /// Возвращает или задает порядковый номер параметра
    /// в интерфейсе.
    /// </summary>
    public int OrderStep { get; set; }

    /// <summary>
    /// Возвращает или задает признак видимости параметра
    /// в пользовательском интерфейсе.
    /// </summary>
    public bool IsVisible { get; set; } = true;

    /// <summary>
    /// Возвращает или задает источник значения.
    /// </summary>
    public string? ValueSource { get; set; } = string.Empty;

    /// <summary>
    /// Возвращает или задает значение.
    /// </summary>
    public ParameterValueDto Value { get; set; }

    /// <summary>
    /// Возвращает копию текущего экземпляра.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public ParameterDto Clone()
    {
        // DocumentElementDto.Clone<T> already copies Id and Name; the remaining members are copied
        // below.
        ParameterDto? clone = this.Clone<ParameterDto>();
        clone.Type = Type;
        clone.Id = Id;
        clone.Designation = Designation;
        clone.Description = Description;
        clone.OrderStep = OrderStep;
        clone.IsVisible = IsVisible;
        clone.ValueSource = ValueSource;
        // This throws NullReferenceException when Value is null. The value's own override decides
        // how deep the copy goes.
        clone.Value = Value.Clone();
        return clone;
    }
}
