using System;
using Welletec.MatNorm.DataModels;

namespace Welletec.MatNorm
{
    /// <summary>
    /// Значение параметра расчёта.
    /// </summary>
    public abstract class ParameterValue : ObservableObject
    {
        /// <summary>
        /// Возвращает значение для отображения.
        /// </summary>
        public abstract string DisplayValue { get; }

        /// <summary>
        /// Возвращает признак пустого значения.
        /// </summary>
        public abstract bool IsEmpty { get; }

        /// <summary>
        /// Очистить значение.
        /// </summary>
        public abstract void Clear();

        /// <summary>
        /// Преобразование данных в Dto-объект.
        /// </summary>
        /// <returns>Результат.</returns>
        public abstract ParameterValueDto ToDto();

        #region Constructors

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="type">Тип значения параметра.</param>
        /// <param name="parameter">Параметр расчёта.</param>
        protected ParameterValue(ParameterValueType type, Parameter parameter)
        {
            // Type is fixed at construction by each subclass, so it always matches the concrete
            // class and the Dto type it produces.
            Type = type;
            // The value keeps a reference to its owning parameter for its whole lifetime. The
            // property has no setter, so it cannot be reassigned.
            Parameter = parameter;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Свойство Parameter.
        /// </summary>
        public Parameter Parameter { get; }

        /// <summary>
        /// Свойство Type.
        /// </summary>
        public ParameterValueType Type { get; }

        /// <summary>
        /// Свойство IsReadOnly.
        /// Возвращает признак только для чтения параметра расчёта.
        /// </summary>
        public bool IsReadOnly { get; internal set; }
        #endregion
    }
}
