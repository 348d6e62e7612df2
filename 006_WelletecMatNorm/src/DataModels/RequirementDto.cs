using System.Text.Json.Serialization;
using System.Threading.RateLimiting;
using Welletec.Extensions;

namespace Welletec.MatNorm.DataModels;

public class RequirementDto : DocumentElementDto
{
    public string Value { get; set; }

    /// <summary>
    /// Конструктор.
    /// </summary>
    public RequirementDto()
    {
        // Each new instance gets a fresh random Id, and System.Text.Json replaces it only when the
        // JSON has an Id. Name and Value start empty rather than null.
        this.Id = Guid.NewGuid();
        this.Name = string.Empty;
        this.Value = string.Empty;
    }

    /// <summary>
    /// Возвращает копию текущего экземпляра.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public RequirementDto Clone()
    {
        // new T() assigns a random Id, which Clone<T> then replaces with this instance's Id, so
        // the copy keeps the original Id.
        RequirementDto? clone = this.Clone<RequirementDto>();
        clone.Value = Value;
        return clone;
    }
}
