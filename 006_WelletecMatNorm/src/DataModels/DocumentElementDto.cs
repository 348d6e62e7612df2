using System;
using Welletec.Extensions;

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Объект, содержащий информацию об элементе документа Мат.нормы.
/// </summary>
public abstract class DocumentElementDto
{
    /// <summary>
    /// Возвращает или задает идентификатор элемента.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Возвращает или задает имя элемента.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Возвращает копию текущего экземпляра.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public virtual DocumentElementDto Clone()
    {
        // Only Id and Name are copied here; derived types override this to copy their own members.
        return this.Clone<DocumentElementDto>();
    }

    /// <summary>
    /// Возвращает копию текущего экземпляра.
    /// </summary>
    /// <typeparam name="T">Тип экземпляра копии.</typeparam>
    /// <returns>Созданный экземпляр класса.</returns>
    public T Clone<T>() where T : DocumentElementDto, new()
    {
        // new T() runs the derived constructor, so whatever it initializes is already in place
        // before Id and Name are overwritten.
        T clone = new T();
        clone.Id = Id;
        clone.Name = Name;
        return clone;
    }
}
