/*
 * Describes a measurement table as a serializable record that extends DataTableDto with an id, a
 * name and a unit id. Its constructor gives a freshly built table a unique id and empty, non-null
 * strings.
 */
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Welletec.Calculations.Web.DataModels;

#nullable disable

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Таблица измерений.
/// </summary>
[DataContract(Name = "MnTableDto")]
#pragma warning disable CA1819
public sealed record TableDto : DataTableDto
{
    /// <summary>
    /// Идентификатор.
    /// </summary>
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// Наименование.
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; }

    /// <summary>
    /// Измерения единиц.
    /// </summary>
    [JsonPropertyName("measurementsUnitId")]
    public string MeasurementsUnitId { get; set; }

    /// <summary>
    /// Конструктор.
    /// </summary>
    public TableDto ()
    {
        // Each new instance draws its own random id, so two tables built by default start with
        // different ids.
        this.Id = Guid.NewGuid();
        this.Name = string.Empty;
        this.MeasurementsUnitId = string.Empty;
    }
}
