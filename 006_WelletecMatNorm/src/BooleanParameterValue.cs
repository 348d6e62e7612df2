/*
 * Holds a true/false calculation-parameter value built from its DTO. The public setter rejects
 * writes on a read-only value and then hands off to ForceSetValue, which stores the value and
 * raises a change notification only when the value differs. DisplayValue can show the value as one
 * of two labels from the restrictions. ToDto rebuilds a DTO from the current state and converts
 * the restrictions through their own ToDto.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welletec.MatNorm.DataModels;

namespace Welletec.MatNorm
{
    /// <summary>
    /// Значение параметра расчёта (Логическое значение).
    /// </summary>
    public class BooleanParameterValue : ParameterValue
    {
        /// <summary>
        /// Backing field. After construction it is written only by ForceSetValue, and the public
        /// setter reaches it only through that method.
        /// </summary>
        private bool _Value;

        internal BooleanParameterValue(BooleanParameterValueDto data, Parameter parameter) : base(ParameterValueType.Boolean, parameter)
        {
            _Value = data.Value;
            IsReadOnly = data.IsReadOnly;
            // A DTO without restrictions leaves Restrictions null, and both readers below test for
            // that before use.
            Restrictions = data.Restrictions != null ? new BooleanParameterValueRestrictions(data.Restrictions) : null;
        }

    #region ParameterValueValues

        /// <summary>
        /// Свойство Value.
        /// Возвращает/устанавливает значение параметра расчёта.
        /// </summary>
        public bool Value
        {
            get => _Value;
            set
            {
                // The read-only guard lives only here, so internal callers of ForceSetValue can
                // still change a read-only value.
                if (IsReadOnly)
                    throw new InvalidOperationException(Resources.CalculationParameterIsReadOnly);
                ForceSetValue(value);
            }
        }
        #endregion


        #region Restrictions

        /// <summary>
        /// Ограничения параметра расчёта.
        /// </summary>
        public BooleanParameterValueRestrictions Restrictions { get; }
        #endregion


        #region Overrides

        /// <summary>
        /// Возвращает значение для отображения.
        /// </summary>
        public override string DisplayValue
        {
            get 
            { 
                // Labels are used only when the list has exactly two items: index 0 for false and
                // 1 for true. For example, with ["Off","On"] a true value shows "On". Any other
                // count falls back to "True" or "False".
                if (Restrictions != null && Restrictions.AllowableValues.Count == 2)
                    return Restrictions.AllowableValues[_Value ? 1 : 0];
                return _Value.ToString();
            }
        }

        /// <summary>
        /// Возвращает признак пустого значения.
        /// </summary>
        public override bool IsEmpty => !_Value;

        /// <summary>
        /// Очистить значение.
        /// </summary>
        public override void Clear()
        {
            // Clear goes through the public setter, so it throws on a read-only value. False is
            // the state that IsEmpty reports as empty.
            Value = false;
        }

        /// <summary>
        /// Преобразование данных в Dto-объект.
        /// </summary>
        /// <returns>Результат.</returns>
        public override ParameterValueDto ToDto()
        {
            return new BooleanParameterValueDto()
            {
                Type = ParameterValueType.Boolean,
                Value = _Value,
                IsReadOnly = IsReadOnly,
                Restrictions = Restrictions?.ToDto(),
            };
        }
    #endregion

        internal void ForceSetValue(bool value)
        {
            // A repeated assignment of the same value returns here, so it raises no
            // PropertyChanged.
            if (Value == value)
                return;
            _Value = value;
            OnPropertyChanged(nameof(Value));
        }
    }

    /// <summary>
    /// Ограничения BooleanParameterValue.
    /// </summary>
    public class BooleanParameterValueRestrictions
    {
        internal BooleanParameterValueRestrictions(BooleanParameterValueRestrictionsDto data)
        {
            // The DTO's list is copied, so later edits to the DTO do not reach the restrictions.
            AllowableValues = new List<string>(data.AllowableValues);
        }
        /// <summary>
        /// Свойство AllowableValues.
        /// </summary>
        public IReadOnlyList<string> AllowableValues { get; }

        /// <summary>
        /// Преобразование данных в Dto-объект.
        /// </summary>
        /// <returns>Результат.</returns>
        public BooleanParameterValueRestrictionsDto ToDto()
        {
            // ToList gives the DTO its own list, separate from the read-only view held here.
            return new BooleanParameterValueRestrictionsDto()
            {
                AllowableValues = AllowableValues.ToList(),
            };
        }
    }
}
