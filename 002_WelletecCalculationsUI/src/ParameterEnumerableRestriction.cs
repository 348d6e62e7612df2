using System;
using System.Collections.Generic;
using System.Linq;

namespace Welletec.Calculations.UI
{
    /// <summary>
    /// Представляет данные об ограничениях перечислимого значения параметра.
    /// </summary>
    /// <typeparam name="T">Тип значения.</typeparam>
    internal class ParameterEnumerableRestriction<T>: IEnumerable<T>
    {
        /// <summary>
        /// Внутренний список значений.
        /// </summary>
        private readonly List<T> _Items;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="owner">Значение ограничения.</param>
        /// <exception cref="ArgumentNullException"><paramref name="owner"/> имеет значение <see langword="null"/>.</exception>
        public ParameterEnumerableRestriction(ParameterValueRestrictions owner)
        {
            ValueRestrictions = owner ?? throw new ArgumentNullException(nameof(owner));
            _Items = [];
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="data">Данные.</param>
        /// <param name="owner">Значение ограничения.</param>
        internal ParameterEnumerableRestriction(IEnumerable<T> data, ParameterValueRestrictions owner)
        {
            ValueRestrictions = owner ?? throw new ArgumentNullException(nameof(owner));
            _Items = [];
            if(data != null)
            {
                // Items are copied, so later changes to the source sequence do not affect this
                // list.
                _Items.AddRange(data);
            }
        }

        /// <summary>
        /// Возвращает количество значений в списке.
        /// </summary>
        public int Count => _Items.Count;

        /// <summary>
        /// Возвращает значение ограничения.
        /// </summary>
        public ParameterValueRestrictions ValueRestrictions { get; }

        /// <summary>
        /// Возвращает значение по заданному индексу.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <returns>Значение.</returns>
        public T this[int index] => _Items[index];

        /// <summary>
        /// Добавляет указанное значение в конец списка.
        /// </summary>
        /// <param name="item">Значение.</param>
        public void Add(T item)
        {
            _Items.Add(item);
        }

        /// <summary>
        /// Возвращает значение, определяющее присутствие указанного значения в списке.
        /// </summary>
        /// <param name="item">Значение.</param>
        /// <returns>"True", если список содержит указанное значение, в противном случае "False".</returns>
        public bool Contains(T item)
        {
            return _Items.Contains(item);
        }

        /// <summary>
        /// Вставляет значение в список по указанному индексу.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <param name="item">Значение.</param>
        public void Insert(int index, T item)
        {
            // An index outside zero to Count throws from List.Insert.
            _Items.Insert(index, item);
        }

        /// <summary>
        /// Удаляет первое вхождение указанного в список значения.
        /// </summary>
        /// <param name="item">Значение.</param>
        /// <returns>"True", если удалено, в противном случае "False".</returns>
        public bool Remove(T item)
        {
            // Only the first equal value is removed; duplicates are allowed and the rest stay.
            return _Items.Remove(item);
        }

        /// <summary>
        /// Удаляет значение списка по указанному индексу.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <returns>"True", если удалено, в противном случае "False".</returns>
        public bool RemoveAt(int index)
        {
            // Out-of-range indices return false instead of throwing; for an empty list every index
            // is out of range.
            if (index < 0 || index > _Items.Count - 1)
            {
                return false;
            }

            _Items.RemoveAt(index);
            return true;
        }

        /// <inheritdoc/>
        public IEnumerator<T> GetEnumerator()
        {
            return _Items.GetEnumerator();
        }

        /// <inheritdoc/>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _Items.GetEnumerator();
        }
    }
}
