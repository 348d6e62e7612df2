using System;
using System.Text.Json.Serialization;
using System.Threading.RateLimiting;
using Welletec.Extensions;

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Объект, содержащий информацию о значении параметра вычислений.
/// </summary>
[JsonDerivedType(typeof(DoubleParameterValueDto))]
[JsonDerivedType(typeof(StringParameterValueDto))]
[JsonDerivedType(typeof(BooleanParameterValueDto))]
public class ParameterValueDto
{
    /// <summary>
    /// Возвращает или задает тип значения.
    /// </summary>
    public ParameterValueType Type { get; set; }

    /// <summary>
    /// Возвращает или задает ограничения на возможные значения 
    /// параметра вычислений.
    /// </summary>
    public ParameterValueRestrictionsDto? Restrictions { get; set; }

    /// <summary>
    /// Возвращает или задает текст комментария к значению.
    /// </summary>
    public string? Comment { get; set; }

    /// <summary>
    /// Возвращает или задает признак возможности изменения значения
    /// параметра.
    /// </summary>
    public bool IsReadOnly { get; set; }

    /// <summary>
    /// Возвращает или задает идентификатор единицы измерений.
    /// </summary>
    public string? MeasurementsUnitId { get; set; }

    /// <summary>
    /// Клонирует текущий объект.
    /// </summary>
    /// <typeparam name="T">Тип объекта-клона.</typeparam>
    /// <returns>Созданный объект-клон.</returns>
    public T Clone<T>() where T : ParameterValueDto, new()
    {
        // Restrictions is not copied here; each derived Clone copies it through its typed
        // property. Copying Type overwrites the tag set by T's constructor with this instance's
        // tag.
        T clone = new T();
        clone.Type = Type;
        clone.Comment = Comment;
        clone.IsReadOnly = IsReadOnly;
        clone.MeasurementsUnitId = MeasurementsUnitId;
        return clone;
    }

    /// <summary>
    /// Клонирует текущий объект.
    /// </summary>
    /// <returns>Созданный объект-клон.</returns>
    public virtual ParameterValueDto Clone()
    {
        // This returns a plain ParameterValueDto; derived types override it to keep their runtime
        // type and Value.
        return Clone<ParameterValueDto>();
    }
}
