using System.Collections.Generic;
using Welletec.Extensions;

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Объект, содержащий информацию о документе матнорм.
/// </summary>
public class DocumentDto : DocumentElementDto
{
    /// <summary>
    /// Возвращает или задает информацию об атрибутах документа матнорм,
    /// <see cref="List{T}"/>.
    /// </summary>
    public List<DocumentAttributeDto> Attributes { get; set; }

    /// <summary>
    /// Возвращает или задает информацию об вычислениях,
    /// <see cref="List{T}"/>.
    /// </summary>
    public List<CalculationDto> Calculations { get; set; }

    /// <summary>
    /// Возвращает или задает информацию о внешних объектах,
    /// <see cref="List{T}"/>.
    /// </summary>
    public List<ExternalObjectDto> ExternalObjects { get; set; }

    /// <summary>
    /// Инициализирует экземпляр класса.
    /// </summary>
    public DocumentDto()
    {
        Attributes = [];
        Calculations = [];
        ExternalObjects = [];
    }

    /// <summary>
    /// Возвращает копию текущего экземпляра.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public DocumentDto Clone()
    {
        // The constructor run by Clone<T> gives the copy empty lists, so the loops below fill them
        // rather than share the original's lists.
        DocumentDto? clone = this.Clone<DocumentDto>();

        // A null list here leaves the copy's list empty rather than null. Every child is cloned,
        // not shared.
        if (Attributes is { Count: > 0 })
            foreach (DocumentAttributeDto attributeDto in Attributes)
                clone.Attributes.Add(attributeDto.Clone());

        if (Calculations is { Count: > 0 })
            foreach (CalculationDto calculationDto in Calculations)
                clone.Calculations.Add(calculationDto.Clone());

        if (ExternalObjects is { Count: > 0 })
            foreach (ExternalObjectDto externalObjectDto in ExternalObjects)
                clone.ExternalObjects.Add(externalObjectDto.Clone());

        return clone;
    }
}
