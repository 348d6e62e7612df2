using System.Collections.Generic;
using System.Runtime.Serialization;

#nullable disable

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// ParameterValueRestrictionsDto для Boolean.
/// </summary>
[DataContract(Name = "MnBooleanParameterValueRestrictionsDto")]
#pragma warning disable CA1819
public sealed record BooleanParameterValueRestrictionsDto
{
    /// <summary>
    /// Список допустимых значений.
    /// </summary>
    public List<string> AllowableValues { get; set; }

    /// <summary>
    /// Конструктор.
    /// </summary>
    public BooleanParameterValueRestrictionsDto ()
    {
        // Starts with an empty list rather than null. Allowed values are kept as text even though
        // the parameter is a bool.
        this.AllowableValues = new List<string>();
    }
}
