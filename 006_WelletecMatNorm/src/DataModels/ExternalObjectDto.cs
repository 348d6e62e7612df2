using System.Threading.RateLimiting;
using Welletec.Extensions;

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Объект, содержащий информацию о внешнем объекте.
/// </summary>
public class ExternalObjectDto
{
    /// <summary>
    /// Возвращает или задает место расположения объекта.
    /// </summary>
    public string Location { get; set; }

    /// <summary>
    /// Возвращает или задает имя объекта.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Возвращает или задает признак неоьходимости оылки.
    /// </summary>
    public bool IsReferenceRequired { get; set; } = true;

    /// <summary>
    /// Возвращает копию текущего экземпляра.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public ExternalObjectDto Clone()
    {
        // This class has no instance Clone<T>, so this calls the extension from
        // Welletec.Extensions.
        return this.Clone<ExternalObjectDto>();
    }
}
