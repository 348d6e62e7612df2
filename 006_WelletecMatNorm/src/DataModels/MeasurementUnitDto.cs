using Welletec.Extensions;

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Объект, содержащий информацию об системной единице измерения.
/// </summary>
public class MeasurementUnitDto
{
    /// <summary>
    /// Возвращает или задает уникальный идентификатор
    /// единицы измерения.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Возвращает или задает обозначение единицы измерения.
    /// </summary>
    public string Designation { get; set; }

    /// <summary>
    /// Возвращает копию текущего экземпляра.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public MeasurementUnitDto Clone()
    {
        // This class has no instance Clone<T>, so this calls the extension from
        // Welletec.Extensions.
        return this.Clone<MeasurementUnitDto>();
    }
}
