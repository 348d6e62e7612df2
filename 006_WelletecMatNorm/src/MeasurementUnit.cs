using Welletec.MatNorm.DataModels;

namespace Welletec.MatNorm;

/// <summary>
/// Системная единица измерения.
/// </summary>
public class MeasurementUnit
{
    /// <summary>
    /// Инициализирует экземпляр класса.
    /// </summary>
    /// <param name="data">Объект, содержащий информацию о единице измерения.</param>
    internal MeasurementUnit(MeasurementUnitDto data)
    {
        // Both constructors copy the two strings as they are, without checks, so a null Id or
        // Designation is kept.
        Id = data.Id;
        Designation = data.Designation;
    }

    /// <summary>
    /// Инициализирует экземпляр класса копией другой единицы измерения.
    /// </summary>
    /// <param name="data">Копируемая единица измерения.</param>
    internal MeasurementUnit(MeasurementUnit data)
    {
        Id = data.Id;
        Designation = data.Designation;
    }

    /// <summary>
    /// Возвращает уникальный идентификатор единицы измерения.
    /// </summary>
    public string Id { get; }

    /// <summary>
    /// Возвращает обозначение единицы измерения.
    /// </summary>
    public string Designation { get; }

    /// <summary>
    /// Возвращает объект, содержащий информацию о единице измерения.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public MeasurementUnitDto ToDto()
    {
        // Each call builds a new DTO, so changing it does not affect this unit.
        return new MeasurementUnitDto { Id = Id, Designation = Designation };
    }
}
