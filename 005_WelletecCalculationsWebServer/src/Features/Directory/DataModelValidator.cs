using Welletec.Calculations.Web.DataModels;

using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Welletec.Calculations.Web.Server.Features.Directory
{
    /// <summary>
    /// Валидатор на корректность данных модели. В процессе выполнения проверки не учитываются данные, находящиеся в базе данных.
    /// </summary>
    internal class DataModelValidator
    {
        /// <summary>
        /// Выполняет проверку модели.
        /// </summary>
        /// <param name="model">Проверяемая модель.</param>
        public ModelStateDictionary Validate(object model)
        {
            // Only CalculationDto has rules; every other model type passes with an empty state.
            switch (model)
            {
                case CalculationDto data:
                    return Validate(data);
                default:
                    break;
            }

            return new ModelStateDictionary();
        }

        /// <summary>
        /// Выполняет проверку расчёта.
        /// </summary>
        /// <param name="model">Проверяемая модель.</param>
        private static ModelStateDictionary Validate(CalculationDto model)
        {
            var modelState = new ModelStateDictionary();

            // An empty name is reported as missing, while a name of only whitespace is reported as
            // badly formatted, so the two cases give different messages and never both.
            if (model.Name.Length == 0)
            {
                modelState.AddModelError(nameof(model.Name), Welletec.Resources.ValueRequired);
            }

            if (model.Name.Length > 0 && model.Name.Trim().Length == 0)
            {
                modelState.AddModelError(nameof(model.Name), Welletec.Resources.ValueHasIncorrectFormat);
            }

            return modelState;
        }
    }
}
