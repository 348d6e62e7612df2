using System;

namespace Welletec.Calculations.UI
{
    /// <summary>
    /// Представляет данные об ограничениях значения логычнского параметра.
    /// </summary>
    internal class ParameterBoolListRestriction
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="owner">Значение ограничения.</param>
        /// <exception cref="ArgumentNullException"><paramref name="owner"/> имеет значение <see langword="null"/>.</exception>
        public ParameterBoolListRestriction(ParameterValueRestrictions owner)
        {
            // The pair always starts as true then false, so a new boolean restriction lists both
            // values.
            ValueRestrictions = owner ?? throw new ArgumentNullException(nameof(owner));
            FirstItem = new ParameterBoolListRestrictionItem() { Value = true };
            SecondItem = new ParameterBoolListRestrictionItem();
        }

        /// <summary>
        /// Возвращает первый элемент списка.
        /// </summary>
        public ParameterBoolListRestrictionItem FirstItem { get; }

        /// <summary>
        /// Возвращает второй элемент списка.
        /// </summary>
        public ParameterBoolListRestrictionItem SecondItem { get; }

        /// <summary>
        /// Возвращает значение ограничения.
        /// </summary>
        public ParameterValueRestrictions ValueRestrictions { get; }
    }
}
