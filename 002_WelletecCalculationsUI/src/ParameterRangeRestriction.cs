using System;
using System.Collections.Generic;

namespace Welletec.Calculations.UI
{
    /// <summary>
    /// Представляет данные об ограничениях значения параметра в заданном диапазоне.
    /// </summary>
    /// <typeparam name="T">Тип значения.</typeparam>
    internal class ParameterRangeRestriction<T>
    {
        /// <summary>
        /// Максимальное значение диапазона параметра.
        /// </summary>
        private T _Max;

        /// <summary>
        /// Минимальное значение диапазона параметра.
        /// </summary>
        private T _Min;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="owner">Значение ограничения.</param>
        /// <exception cref="ArgumentNullException"><paramref name="owner"/> имеет значение <see langword="null"/>.</exception>
        internal ParameterRangeRestriction(ParameterValueRestrictions owner)
        {
            ValueRestrictions = owner ?? throw new ArgumentNullException(nameof(owner));
            // With no data both bounds are the default of T, for example 0 and 0 for int.
            _Min = default!;
            _Max = default!;
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="data">Данные.</param>
        /// <param name="owner">Значение ограничения.</param>
        internal ParameterRangeRestriction((T Min, T Max) data, ParameterValueRestrictions owner)
        {
            ValueRestrictions = owner ?? throw new ArgumentNullException(nameof(owner));
            // No check that Min is not greater than Max; the view model enforces that order.
            _Min = data.Min;
            _Max = data.Max;
        }

        /// <summary>
        /// Возвращает или задаёт максимальное значение для указанного диапазона.
        /// </summary>
        public T Max
        {
            get => _Max;
            set
            {
                // The setters only skip equal values; they do not validate the pair.
                if(EqualityComparer<T>.Default.Equals(value, _Max) == true)
                {
                    return;
                }

                _Max = value;
            }
        }

        /// <summary>
        /// Возвращает или задаёт минимальное значение для указанного диапазона.
        /// </summary>
        public T Min
        {
            get => _Min;
            set
            {
                if (EqualityComparer<T>.Default.Equals(value, _Min) == true)
                {
                    return;
                }

                _Min = value;
            }
        }

        /// <summary>
        /// Возвращает значение ограничения.
        /// </summary>
        public ParameterValueRestrictions ValueRestrictions { get; }
    }
}
