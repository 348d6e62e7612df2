using Welletec.Calculations.UI.DataModels;

namespace Welletec.Calculations.UI
{
    /// <summary>
    /// Представляет данные об ограничениях значения параметра.
    /// </summary>
    internal abstract class ParameterValueRestrictions
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        protected ParameterValueRestrictions()
        {

        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="data">Данные ограничения.</param>
        protected ParameterValueRestrictions(ParameterValueRestriction data)
        {

        }

        /// <summary>
        /// Создаёт новый экземпляр <see cref="ParameterValueRestriction"/>, хранящий информацию об ограничениях значения параметра.
        /// </summary>
        /// <returns>Экземпляр <see cref="ParameterValueRestriction"/>.</returns>
        public abstract ParameterValueRestriction ToDataModel();
    }
}
