/*
 * Wraps a calculation's source DTO as an ExternalObject, adds its inheritance path, and rebuilds
 * the DTO from location, name and path.
 */
using Welletec.MatNorm.DataModels;

namespace Welletec.MatNorm;

public sealed class CalculationSource : ExternalObject
{
    internal CalculationSource(CalculationSourceDto data) : base(data) 
    {
        InheritancePath = data.InheritancePath;
    }

    public string InheritancePath { get; }

    public CalculationSourceDto ToDto()
    {
        return new CalculationSourceDto
        {
            Location = this.Location,
            Name = this.Name,
            InheritancePath = this.InheritancePath
        };
    }
}
