using System;
using Welletec.Extensions;

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Объект, содержащий информацию об атрибуте документа матнорм.
/// </summary>
public class DocumentAttributeDto
{
    /// <summary>
    /// Возвращает или задает идентификатор атрибута.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Возвращает или задает имя атрибута.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Возвращает или задает текущее значение атрибута.
    /// </summary>
    public string? Value { get; set; }

    /// <summary>
    /// Возвращает или задает признак видимости атрибута.
    /// </summary>
    public bool IsVisible { get; set; } = true;

    /// <summary>
    /// Возвращает или задает признак возможности редактирования.
    /// </summary>
    public bool IsReadOnly { get; set; }

    /// <summary>
    /// Возвращает копию текущего экземпляра.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public DocumentAttributeDto Clone()
    {
        // This class does not derive from DocumentElementDto, so this calls the Clone<T> extension
        // from Welletec.Extensions.
        return this.Clone<DocumentAttributeDto>();
    }
}
