using System;
using System.Collections.Generic;

namespace Welletec.Calculations.UI
{
    /// <summary>
    /// Представляет данные об ограничениях единичного значения параметра.
    /// </summary>
    /// <typeparam name="T">Тип значения.</typeparam>
    internal class ParameterSingleRestriction<T>
    {
        /// <summary>
        /// Внутренний контейнер значения.
        /// </summary>
        private T _Value;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="owner">Значение ограничения.</param>
        /// <exception cref="ArgumentNullException"><paramref name="owner"/> имеет значение <see langword="null"/>.</exception>
        public ParameterSingleRestriction(ParameterValueRestrictions owner)
        {
            ValueRestrictions = owner ?? throw new ArgumentNullException(nameof(owner));
            // Without data the value is the default of T, which is null for reference types.
            _Value = default!;
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="data">Данные.</param>
        /// <param name="owner">Значение ограничения.</param>
        public ParameterSingleRestriction(T data, ParameterValueRestrictions owner)
        {
            ValueRestrictions = owner ?? throw new ArgumentNullException(nameof(owner));
            _Value = data;
        }

        /// <summary>
        /// Возвращает или задаёт значение.
        /// </summary>
        public T Value
        {
            get => _Value;
            set
            {
                // Assigning an equal value is a no-op.
                if(EqualityComparer<T>.Default.Equals(value, _Value) == true)
                {
                    return;
                }

                _Value = value;
            }
        }

        /// <summary>
        /// Возвращает значение ограничения.
        /// </summary>
        public ParameterValueRestrictions ValueRestrictions { get; }
    }
}
