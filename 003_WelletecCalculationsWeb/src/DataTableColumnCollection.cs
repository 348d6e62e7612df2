namespace Welletec.Calculations.Web
{
	using Welletec.Calculations.Web.DataModels;
	using Welletec.Collections;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>Коллекция столбцов.</summary>
	public sealed class DataTableColumnCollection : ProtectedObservableCollection<DataTableColumn>
	{

		#region Constructors

		/// <summary>Создание пустой коллекции столбцов.</summary>
		/// <param name="table">Таблица, которая будет хранить коллекцию столбцов.</param>
		internal DataTableColumnCollection( DataTable table )
		{
			this.Table = table;
		}
		/// <summary>Создание коллекции столбцов на основании коллекции объектов <see cref="DataTableColumnDto"/>.</summary>
		/// <param name="data">Коллекция объектов, содержащих информацию о столбцах.</param>
		/// <param name="table">Таблица, которая будет хранить коллекцию столбцов.</param>
		internal DataTableColumnCollection( IEnumerable<DataTableColumnDto> data, DataTable table )
		{
			this.Table = table;
			foreach( var item in data )
				this.Add( new DataTableColumn( item, table ) );
		}

		#endregion

		/// <summary>Таблица, которая хранит коллекцию столбцов.</summary>
		public DataTable Table { get; }

		/// <summary>Проверка, можно ли вставить новый столбец в указанную позицию.</summary>
		/// <param name="index">Индекс столбца, перед которым будет вставлен новый столбец, начиная с 0.</param>
		/// <returns>Если столбец можно вставить в указанную позицию - <see langword="true"/>; иначе <see langword="false"/>.</returns>
		public bool CanInsert( int index ) => this.Table.CanInsertColumn( index );
		/// <summary>Проверка, можно ли удалить столбец из указанной позиции.</summary>
		/// <param name="index">Индекс удаляемого столбца, начиная с 0.</param>
		/// <returns>Если столбец можно удалить из указанной позиции - <see langword="true"/>; иначе <see langword="false"/>.</returns>
		public bool CanRemove( int index ) => this.Table.CanRemoveColumn( index );
		/// <summary>Вставка нового столбца в указанную позицию.</summary>
		/// <param name="index">Индекс столбца, перед которым будет вставлен новый столбец, начиная с 0.</param>
		/// <returns>Вставленный в указанную позицию столбец.</returns>
		/// <exception cref="InvalidOperationException">Если невозможно вставить столбец в указанную позицию.</exception>
		public DataTableColumn Insert( int index ) => this.Table.InsertColumn( index );
		/// <summary>Удаление столбца из указанной позиции.</summary>
		/// <param name="index">Индекс удаляемого столбца, начиная с 0.</param>
		/// <returns>Если столбец удален - <see langword="true"/>; иначе <see langword="false"/>.</returns>
		/// <exception cref="InvalidOperationException">Если невозможно удалить столбец из указанной позиции.</exception>
		public bool Remove( int index ) => this.Table.RemoveColumn( index );
		/// <summary>Получение коллекции, хранящей сериализуемые свойства указанных столбцов.</summary>
		/// <returns>Коллекция, содержащая информацию о столбцах в коллекции.</returns>
		public List<DataTableColumnDto> ToDto() => this.Select( item => item.ToDto() ).ToList();

		#region Impementation

		/// <summary>
		/// The internal Add, Insert and Remove hide the base members, so only this assembly changes
		/// the list without the table's checks.
		/// </summary>
		internal new void Add( DataTableColumn item )
		{
			base.Add( item );
		}
		internal new void Insert( int index, DataTableColumn item )
		{
			base.Insert( index, item );
		}
		internal new bool Remove( DataTableColumn item )
		{
			return base.Remove( item );
		}

		#endregion

	}// class DataTableColumnCollection

}// namespace Welletec.Calculations.Web
