using System.Collections.Generic;
using System.Runtime.Serialization;

#nullable disable

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// ParameterValueRestrictionsDto для String.
/// </summary>
[DataContract(Name = "MnStringParameterValueRestrictionsDto")]
#pragma warning disable CA1819
public sealed record StringParameterValueRestrictionsDto
{
    /// <summary>
    /// Список допустимых значений.
    /// </summary>
    public List<string> AllowableValues { get; set; }

    /// <summary>
    /// Конструктор.
    /// </summary>
    public StringParameterValueRestrictionsDto ()
    {
        // Starts with an empty list rather than null, so callers can add allowed values without a
        // null check.
        this.AllowableValues = new List<string>();
    }
}
