/*
 * Holds a numeric calculation-parameter value, optionally paired with a measurement unit looked up
 * by id in UnitsDirectory. Assigning Value checks, in order, the read-only flag, near-equality
 * with the current value and the restrictions (membership in a list, or a closed range), then
 * stores the value and notifies. ForceSetValue skips both the read-only check and the restriction
 * check but keeps the near-equality skip. The unit can only be replaced by another unit of the
 * same nature. DisplayValue formats the stored number, converting it through the unit unless the
 * unit is absent or is its nature's basic unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welletec.Extensions;
using Welletec.MatNorm.DataModels;
using Welletec.Measurements;

namespace Welletec.MatNorm
{
    /// <summary>
    /// Значение параметра расчёта (Число).
    /// </summary>
    public class DoubleParameterValue : ParameterValue
    {
        private double _Value;
        /// <summary>
        /// Stays null when the DTO carries no unit id; otherwise it holds whatever FindUnit
        /// returns.
        /// </summary>
        private Unit _MeasurementsUnit;

        internal DoubleParameterValue(DoubleParameterValueDto data, Parameter parameter) : base(ParameterValueType.Double, parameter)
        {
            _Value = data.Value;
            IsReadOnly = data.IsReadOnly;
            // A null or empty id leaves the value without a unit.
            if (!string.IsNullOrEmpty(data.MeasurementsUnitId))
                _MeasurementsUnit = UnitsDirectory.Instance.FindUnit(data.MeasurementsUnitId);
            Restrictions = data.Restrictions != null ? new DoubleParameterValueRestrictions(data.Restrictions) : null;
        }

    #region ParameterValueValues

        /// <summary>
        /// Свойство Value.
        /// Возвращает/устанавливает значение параметра расчёта.
        /// </summary>
        public double Value
        {
            get => _Value;
            set
            {
                if (IsReadOnly)
                    throw new InvalidOperationException(Resources.CalculationParameterIsReadOnly);
                // The near-equality test runs before validation. A value within AlmostEquals'
                // tolerance of the current one is therefore dropped silently, with no restriction
                // check and no notification.
                if (Value.AlmostEquals(value))
                    return;
                if (Restrictions != null)
                {
                    switch (Restrictions.Type)
                    {
                        case DoubleParameterValueRestrictionsType.List:
                            // An empty list disables the check. Contains uses exact double
                            // equality, not AlmostEquals. For example, with the list {1.5, 2.5},
                            // assigning 2.0 throws and 2.5 passes.
                            if (Restrictions.AllowableValues.Count > 0 && !Restrictions.AllowableValues.Contains(value))
                                throw new InvalidOperationException(Welletec.Resources.ValueHasIncorrectFormat);
                            break;
                        case DoubleParameterValueRestrictionsType.Range:
                            // A range is applied only when there are exactly two items, read as
                            // [min, max] with both bounds included. With [0, 10], 10 passes and
                            // 10.1 throws. Any other count, or any restriction type other than
                            // List or Range, leaves the value unchecked.
                            if (Restrictions.AllowableValues.Count == 2)
                            {
                                if (Restrictions.AllowableValues[0] > value || Restrictions.AllowableValues[1] < value)
                                    throw new InvalidOperationException(Welletec.Resources.ValueHasIncorrectFormat);
                            }
                            break;
                    }
                }
                // The value is stored only after every check has passed, so a throw leaves the old
                // value and raises no event.
                _Value = value;
                OnPropertyChanged(nameof(Value));
            }
        }
        #endregion

    #region MeasurementsUnit
        /// <summary>
        /// Свойство MeasurementsUnit.
        /// </summary>
        public Unit MeasurementsUnit
        {
            get => _MeasurementsUnit;
            set
            {
                // Setting a unit where there was none, clearing an existing unit, and switching to
                // a unit of another nature all throw. Replacing a unit with one of the same
                // nature, or assigning null over null, passes and always raises PropertyChanged.
                if (_MeasurementsUnit == null && value != null)
                    throw new ArgumentException("Назначение единицы измерения не поддерживается.");
                if (_MeasurementsUnit != null && value == null)
                    throw new ArgumentException("Сброс единицы измерения не поддерживается.");
                if (_MeasurementsUnit != null && value != null && _MeasurementsUnit.Nature != value.Nature)
                    throw new ArgumentException("Изменение измеряемой сущности не поддерживается.");
                _MeasurementsUnit = value;
                OnPropertyChanged(nameof(MeasurementsUnit));
            }
        }
        #endregion

    #region Restrictions

        /// <summary>
        /// Свойство Restrictions.
        /// </summary>
        public DoubleParameterValueRestrictions Restrictions { get; }
        #endregion


        #region Overrides

        /// <summary>
        /// Возвращает значение для отображения.
        /// </summary>
        public override string DisplayValue
        {
            get 
            {
                // With no unit, or with the nature's basic unit, the stored number is formatted
                // directly. Otherwise it is first passed through the unit's Convert with the flag
                // set to true.
                if (MeasurementsUnit == null || MeasurementsUnit.Nature.BasicUnit == MeasurementsUnit)
                    return _Value.ToLongString();
                return MeasurementsUnit.Convert(_Value, true).ToLongString();
            }
        }

        /// <summary>
        /// Возвращает признак пустого значения.
        /// </summary>
        public override bool IsEmpty => _Value.AlmostEquals(0.0);

        /// <summary>
        /// Очистить значение.
        /// </summary>
        public override void Clear()
        {
            // Clear uses the validating setter, so a read-only value throws. A restriction that
            // excludes 0 also makes Clear throw: with a range of [1, 5] and a current value of 3,
            // Clear fails, unless the current value is already about 0.
            Value = 0.0;
        }

        /// <summary>
        /// Преобразование данных в Dto-объект.
        /// </summary>
        /// <returns>Результат.</returns>
        public override ParameterValueDto ToDto()
        {
            // When there is no unit, the DTO gets a null unit id, which the constructor reads back
            // as no unit.
            return new DoubleParameterValueDto()
            {
                Type = ParameterValueType.Double,
                Value = _Value,
                MeasurementsUnitId = _MeasurementsUnit?.Id,
                IsReadOnly = IsReadOnly,
                Restrictions = Restrictions?.ToDto(),
            };
        }
    #endregion

        internal void ForceSetValue(double value)
        {
            // No read-only or restriction checks are made here. Only a near-equal value is
            // skipped, so nothing is raised for it.
            if (Value.AlmostEquals(value))
                return;
            _Value = value;
            OnPropertyChanged(nameof(Value));
        }
    }

    /// <summary>
    /// Ограничения DoubleParameterValue.
    /// </summary>
    public class DoubleParameterValueRestrictions
    {
        internal DoubleParameterValueRestrictions(DoubleParameterValueRestrictionsDto data) 
        {
            Type = data.Type;
            // The restriction type and a copy of the DTO's list are kept, so later edits to the
            // DTO have no effect.
            AllowableValues = new List<double>(data.AllowableValues);
        }
        /// <summary>
        /// Свойство Type.
        /// </summary>
        public DoubleParameterValueRestrictionsType Type { get; }
        /// <summary>
        /// Свойство AllowableValues.
        /// </summary>
        public IReadOnlyList<double> AllowableValues { get; }

        /// <summary>
        /// Преобразование данных в Dto-объект.
        /// </summary>
        /// <returns>Результат.</returns>
        public DoubleParameterValueRestrictionsDto ToDto()
        {
            return new DoubleParameterValueRestrictionsDto()
            {
                Type = Type,
                AllowableValues = AllowableValues.ToList(),
            };
        }
    }
}
