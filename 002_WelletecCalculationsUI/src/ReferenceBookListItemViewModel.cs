using System;

namespace Welletec.Calculations.UI
{
    /// <summary>
    /// Содержит информацию об элементе списка справочника 
    /// </summary>
    internal class ReferenceBookListItemViewModel : ObservableObject
    {
        /// <summary>
        /// Внутренний. Источник данных.
        /// </summary>
        private readonly PolynomIdentifiableObjectDto _DataSource;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="dataSource">Источник данных.</param>
        /// <exception cref="ArgumentException">Значение <paramref name="dataSource"/>.<see cref="PolynomIdentifiableObjectDto.TypeId"/> отличается от идентификатора типа параметра.</exception>
        public ReferenceBookListItemViewModel(PolynomIdentifiableObjectDto dataSource)
        {
            // Only items of this type id are accepted; any other type id throws ArgumentException.
            const int kParameterTypeId = 48;
            if(dataSource.TypeId != kParameterTypeId)
            {
                // A null dataSource throws NullReferenceException at the check above, not
                // ArgumentNullException.
                throw new ArgumentException(nameof(dataSource));
            }

            _DataSource = dataSource;
        }

        /// <summary>
        /// Получает наименование элемента.
        /// </summary>
        public string Name => _DataSource.Name;

        /// <summary>
        /// Получает идентификатор объекта элемента.
        /// </summary>
        public int ObjectId => _DataSource.ObjectId;

        /// <summary>
        /// Получает тип элемента.
        /// </summary>
        public int TypeId => _DataSource.TypeId;
    }
}
