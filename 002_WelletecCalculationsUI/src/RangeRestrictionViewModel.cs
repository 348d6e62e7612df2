using System;
using System.Collections.Generic;

namespace Welletec.Calculations.UI
{
    /// <summary>
    /// Представляет контейнер для изменения значений диапазонного параметра.
    /// </summary>
    /// <typeparam name="T">Тип генерика.</typeparam>
    /// <exception cref="GenericArgumentException">Неподдерживаемый параметр типа.</exception>
    internal class RangeRestrictionViewModel<T> : ViewModelBase where T : IComparable, IEquatable<T>
    {
        /// <summary>
        /// Поддерживаемые типы генериков.
        /// </summary>
        public enum SupportedGenericType
        {
            /// <summary>
            /// Неподдерживаемый тип.
            /// </summary>
            Unknown,

            /// <summary>
            /// Целочисленое число.
            /// </summary>
            Int,

            /// <summary>
            /// Число с плавающей запятой двойной точности.
            /// </summary>
            Double
        }

        /// <summary>
        /// Внутренний. Статический конструктор.
        /// </summary>
        /// <exception cref="GenericArgumentException">Неподдерживаемый параметр типа.</exception>
        static RangeRestrictionViewModel()
        {
            // The check runs once per closed type on first use, so an unsupported T fails at the
            // first access with a type initialization error wrapping GenericArgumentException.
            var genericType = typeof(T);
            if (genericType != typeof(int) && genericType != typeof(double))
            {
                throw new GenericArgumentException($"Unsupported generic argument type: {genericType.Name}");
            }
        }

        /// <summary>
        /// Внутренний контейнер.
        /// </summary>
        private readonly ParameterRangeRestriction<T> _Data;

        /// <summary>
        /// Внутренний контейнер максимального значения.
        /// </summary>
        private T _CurrentMax;

        /// <summary>
        /// Внутренний контейнер минимального значения.
        /// </summary>
        private T _CurrentMin;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="data">Данные.</param>
        public RangeRestrictionViewModel(ParameterRangeRestriction<T> data)
        {
            _Data = data ?? throw new ArgumentNullException(nameof(data));
            _CurrentMin = _Data.Min;
            _CurrentMax = _Data.Max;
        }

        /// <summary>
        /// Получает тип генерика.
        /// </summary>
        public SupportedGenericType GenericType
        {
            get
            {
                if (typeof(T) == typeof(int))
                {
                    return SupportedGenericType.Int;
                }
                else if (typeof(T) == typeof(double))
                {
                    return SupportedGenericType.Double;
                }

                // Unreachable in practice, because the static constructor rejects every other T.
                return SupportedGenericType.Unknown;
            }
        }

        /// <summary>
        /// Получает или задаёт максимальное значение для диапазона параметра.
        /// </summary>
        public T Max
        {
            get => _CurrentMax;
            set
            {
                if (EqualityComparer<T>.Default.Equals(value, _CurrentMax) == true)
                {
                    return;
                }

                // Errors on both fields are cleared and rebuilt, since changing one bound can fix
                // or break the other.
                ClearValidationErrors(nameof(Min));
                ClearValidationErrors(nameof(Max));
                _CurrentMax = value;
                // An invalid pair stays only in the view model; the data keeps its last valid
                // range. For example, Min 5 with Max set to 3 marks both fields and leaves the
                // stored range untouched.
                if (_CurrentMin.CompareTo(_CurrentMax) > 0)
                {
                    AddValidationError(nameof(Min), Resources.MinimumMustBeLessThanMaximum);
                    AddValidationError(nameof(Max), Resources.MinimumMustBeLessThanMaximum);
                }
                else
                {
                    _Data.Max = value;
                    // Both bounds are written together so a pair that was invalid until now is
                    // saved in full once it becomes valid.
                    _Data.Min = _CurrentMin;
                }

                // Only Max is announced even though Min's error state may change.
                OnPropertyChanged(nameof(Max));
            }
        }

        /// <summary>
        /// Получает или задаёт минимальное значение для диапазона параметра.
        /// </summary>
        public T Min
        {
            get => _CurrentMin;
            set
            {
                if (EqualityComparer<T>.Default.Equals(value, _CurrentMin) == true)
                {
                    return;
                }

                ClearValidationErrors(nameof(Min));
                ClearValidationErrors(nameof(Max));
                _CurrentMin = value;
                // Equal bounds are valid; only Min greater than Max is an error.
                if (_CurrentMin.CompareTo(_CurrentMax) > 0)
                {
                    AddValidationError(nameof(Min), Resources.MinimumMustBeLessThanMaximum);
                    AddValidationError(nameof(Max), Resources.MinimumMustBeLessThanMaximum);
                }
                else
                {
                    _Data.Min = value;
                    _Data.Max = _CurrentMax;
                }

                OnPropertyChanged(nameof(Min));
            }
        }
    }
}
