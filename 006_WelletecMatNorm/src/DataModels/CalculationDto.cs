using System.Collections.Generic;
using Welletec.Calculations.Web;
using Welletec.Calculations.Web.DataModels;
using Welletec.Extensions;
using Welletec.Localizing;
using Welletec.Measurements;

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Объект, содержащий информацию о вычислении.
/// </summary>
public class CalculationDto : DocumentElementDto
{
    /// <summary>
    /// Возвращает или задает признак варианта
    /// вычеслений по умлочанию.
    /// </summary>
    public bool IsDefault { get; set; }

    /// <summary>
    /// Возвращает или задает ошибки вычисления.
    /// </summary>
    public string CalculationErrors { get; set; }

    /// <summary>
    /// Возвращает или задает информацию об источнике 
    /// вычислений <see cref="CalculationSourceDto"/>.
    /// </summary>
    public CalculationSourceDto Source { get; set; }

    /// <summary>
    /// Возвращает или задает информацию о таблицах <see cref="List{T}"/>.
    /// </summary>
    public List<TableDto> Tables { get; set; }
    
    /// <summary>
    /// Возвращает или задает информацию о параметрах вычислений <see cref="List{T}"/>.
    /// </summary>
    public List<ParameterDto> Parameters { get; set; }

    /// <summary>
    /// Возвращает или задает информацию о требованиях квета <see cref="List{T}"/>.
    /// </summary>
    public List<RequirementDto> Requirements { get; set; }

    /// <summary>
    /// Возвращает или задает информацию об внешних объектах <see cref="List{T}"/>.
    /// </summary>
    public List<ExternalObjectDto> ExternalObjects { get; set; }

    /// <summary>
    /// Инициализирует экземпляр класса <see cref="CalculationDto"/>.
    /// </summary>
    public CalculationDto()
    {
        Source = new CalculationSourceDto();
        Tables = [];
        Parameters = [];
        Requirements = [];
        ExternalObjects = [];
    }

    /// <summary>
    /// Возвращает копию текущего экземпляра.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public override CalculationDto Clone()
    {
        // This resolves to DocumentElementDto.Clone<T>, which copies only Id and Name. new T()
        // runs the constructor, so the copy starts with empty lists and a fresh Source.
        CalculationDto? clone = this.Clone<CalculationDto>();
        
        clone.IsDefault = IsDefault;
        clone.CalculationErrors = CalculationErrors;
        // This replaces that fresh Source with this one, so the copy and the original share one
        // source object.
        clone.Source = Source;
        
        // Each child is cloned into the copy's own list. A null or empty list here leaves the
        // copy's list empty, not null.
        if (Tables is { Count: > 0 })
            foreach (TableDto tableDto in Tables)
                clone.Tables.Add(tableDto.Clone());

        if (Parameters is { Count: > 0 })
            foreach (ParameterDto parameterDto in Parameters)
                clone.Parameters.Add(parameterDto.Clone());

        if (Requirements is { Count: > 0 })
            foreach (RequirementDto requirementDto in Requirements)
                clone.Requirements.Add(requirementDto.Clone());
        
        if (ExternalObjects is { Count: > 0 })
            foreach (ExternalObjectDto externalObjectDto in ExternalObjects)
                clone.ExternalObjects.Add(externalObjectDto.Clone());

        return clone;
    }
}
