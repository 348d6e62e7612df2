using Welletec.Calculations.Web.DataModels;
using System;

namespace Welletec.Calculations.UI
{
    /// <summary>
    /// Provides extension methods for the DTOs.
    /// </summary>
    static class DataModelsExtensions
    {
        /// <summary>
        /// Deep clone <see cref="CalculationDto"/>.
        /// </summary>
        /// <param name="calculation">The instance of a calculation.</param>
        /// <returns>Cloned calculation.</returns>
        public static CalculationDto Clone(this CalculationDto calculation)
        {
            var result = new CalculationDto
            {
                Id = calculation.Id,
                ParentId = calculation.ParentId,
                Name = calculation.Name,
                Slide = calculation.Slide,
                Description = calculation.Description,
                IsFinal = calculation.IsFinal,
                Path = calculation.Path,
            };

            // The initializer copied only the array reference; a fresh array is made here so edits
            // to the clone's bytes do not reach the source.
            if (calculation.Slide is not null && calculation.Slide.Length > 0)
            {
                result.Slide = new byte[calculation.Slide.Length];
                Array.Copy(calculation.Slide, result.Slide, calculation.Slide.Length);
            }

            return result;
        }

        /// <summary>
        /// Deep clone <see cref="ParameterDto"/>.
        /// </summary>
        /// <param name="parameter">The instance of a parameter.</param>
        /// <returns>Cloned parameter.</returns>
        public static ParameterDto Clone(this ParameterDto parameter)
        {
            return new ParameterDto
            {
                Id = parameter.Id,
                CalculationId = parameter.CalculationId,
                Designation = parameter.Designation,
                Name = parameter.Name,
                ValueType = parameter.ValueType,
                ValueSource = parameter.ValueSource with { },
                IsVisible = parameter.IsVisible,
                Description = parameter.Description,
                OrderStep = parameter.OrderStep,
                Path = parameter.Path,
            };
        }

        /// <summary>
        /// Deep clone <see cref="RequirementDto"/>.
        /// </summary>
        /// <param name="requirement">The instance of a requirement.</param>
        /// <returns>Cloned requirement.</returns>
        public static RequirementDto Clone(this RequirementDto requirement)
        {
            return new RequirementDto
            {
                Id = requirement.Id,
                CalculationId = requirement.CalculationId,
                Name = requirement.Name,
                Value = requirement.Value,
            };
        }

        /// <summary>
        /// Deep clone <see cref="TableDto"/>.
        /// </summary>
        /// <param name="table">The instance of a table.</param>
        /// <returns>Cloned table.</returns>
        public static TableDto Clone(this TableDto table)
        {
            return new TableDto
            {
                Id = table.Id,
                Name = table.Name,
                Content = table.Content,
                MeasurementsUnitId = table.MeasurementsUnitId
            };
        }
    }
}
