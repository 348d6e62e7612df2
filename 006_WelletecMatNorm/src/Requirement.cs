using System;
using Welletec.MatNorm.DataModels;

namespace Welletec.MatNorm
{
    /// <summary>
    /// Требование.
    /// </summary>
    public class Requirement
    {
        /// <summary>
        /// Internal: requirements are built only from their Dto within a calculation. All fields
        /// are copied once and are immutable afterwards.
        /// </summary>
        internal Requirement(RequirementDto data, Calculation calc)
        {
            Id = data.Id;
            Name = data.Name;
            Value = data.Value;
            Calculation = calc;
        }
        /// <summary>
        /// Возвращает расчёт, в котором содержится требование.
        /// </summary>
        public Calculation Calculation { get; }
        /// <summary>
        /// Возвращает идентификатор требования.
        /// </summary>
        public Guid Id { get; }
        /// <summary>
        /// Возвращает наименование требования.
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// Возвращает значение требования.
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Преобразование данных в Dto-объект.
        /// </summary>
        /// <returns>Результат.</returns>
        public RequirementDto ToDto()
        {
            // Returns a new Dto on each call. The owning calculation is not part of it, so a round
            // trip has to supply the calculation again.
            return new RequirementDto()
            {
                Id = Id,
                Name = Name,
                Value = Value,
            };
        }
    }
}
