/*
 * Holds a text calculation-parameter value with an optional list of allowed strings. Assigning
 * Value rejects read-only values, ignores assignment of the current value, and rejects text that
 * is not in a non-empty allowed list before storing it and notifying. ForceSetValue stores without
 * the read-only and list checks. Clear resets the value to the first allowed string when a list
 * exists, and to an empty string otherwise. ToDto copies the current state back into a DTO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welletec.MatNorm.DataModels;

namespace Welletec.MatNorm
{
    /// <summary>
    /// Значение параметра расчёта (Строковое значение).
    /// </summary>
    public class StringParameterValue : ParameterValue
    {
        private string _Value;

        internal StringParameterValue(StringParameterValueDto data, Parameter parameter) : base(ParameterValueType.String, parameter)
        {
            // The DTO's text is taken as is and may be null. IsEmpty compares against
            // string.Empty, so a null value does not count as empty.
            _Value = data.Value;
            IsReadOnly = data.IsReadOnly;
            Restrictions = data.Restrictions != null ? new StringParameterValueRestrictions(data.Restrictions) : null;
        }

    #region ParameterValueValues

        /// <summary>
        /// Свойство Value.
        /// Возвращает/устанавливает значение параметра расчёта.
        /// </summary>
        public string Value
        {
            get => _Value;
            set
            {
                if (IsReadOnly)
                    throw new InvalidOperationException(Resources.CalculationParameterIsReadOnly);
                // String equality here is ordinal, so a change in case counts as a new value.
                if (Value == value)
                    return;
                // An empty list disables the check. Membership is exact and case-sensitive: with
                // ["A","B"], assigning "a" throws. A null value throws whenever the list is
                // non-empty and has no null entry.
                if (Restrictions != null && Restrictions.AllowableValues.Count > 0 && !Restrictions.AllowableValues.Contains(value))
                    throw new InvalidOperationException(Welletec.Resources.ValueHasIncorrectFormat);
                _Value = value;
                OnPropertyChanged(nameof(Value));
            }
        }
        #endregion


        #region Restrictions

        /// <summary>
        /// Свойство Restrictions.
        /// </summary>
        public StringParameterValueRestrictions Restrictions { get; }
        #endregion


        #region Overrides

        /// <summary>
        /// Возвращает значение для отображения.
        /// </summary>
        public override string DisplayValue
        {
            // The stored text is returned unchanged, including null.
            get { return _Value; }
        }

        /// <summary>
        /// Возвращает признак пустого значения.
        /// </summary>
        public override bool IsEmpty => _Value == string.Empty;

        /// <summary>
        /// Очистить значение.
        /// </summary>
        public override void Clear()
        {
            // With an allowed list, Clear picks its first entry because an empty string would fail
            // the membership check. For example, with ["A","B"] and current value "B", Clear sets
            // "A". A read-only value still throws in the setter.
            if (Restrictions != null && Restrictions.AllowableValues.Count > 0)
            {
                Value = Restrictions.AllowableValues[0];
                return;
            }
            // Reached when there are no restrictions or the allowed list is empty, so the empty
            // string passes the setter.
            Value = string.Empty;
        }

        /// <summary>
        /// Преобразование данных в Dto-объект.
        /// </summary>
        /// <returns>Результат.</returns>
        public override ParameterValueDto ToDto()
        {
            return new StringParameterValueDto()
            {
                Type = ParameterValueType.String,
                Value = _Value,
                IsReadOnly = IsReadOnly,
                Restrictions = Restrictions?.ToDto(),
            };
        }
        #endregion

        internal void ForceSetValue(string value)
        {
            // No read-only or list check is made, so internal code can store text outside the
            // allowed list. Equal text is skipped without notification.
            if (Value == value)
                return;
            _Value = value;
            OnPropertyChanged(nameof(Value));
        }
    }

    /// <summary>
    /// Ограничения StringParameterValue.
    /// </summary>
    public class StringParameterValueRestrictions
    {
        internal StringParameterValueRestrictions(StringParameterValueRestrictionsDto data)
        {
            // The allowed strings are copied from the DTO, which keeps the restriction independent
            // of later DTO edits.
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
        public StringParameterValueRestrictionsDto ToDto()
        {
            // The DTO receives a fresh copy of the list.
            return new StringParameterValueRestrictionsDto()
            {
                AllowableValues = AllowableValues.ToList(),
            };
        }
    }
}
