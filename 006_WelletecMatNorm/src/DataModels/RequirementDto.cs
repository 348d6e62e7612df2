using System.Text.Json.Serialization;
using System.Threading.RateLimiting;
using Welletec.Extensions;

namespace Welletec.MatNorm.DataModels;

public class RequirementDto : DocumentElementDto
{
    public string Value { get; set; }

    /// <summary>
    /// Возвращает копию текущего экземпляра.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public RequirementDto Clone()
    {
        RequirementDto? clone = this.Clone<RequirementDto>();
        clone.Value = Value;
        return clone;
    }
}
