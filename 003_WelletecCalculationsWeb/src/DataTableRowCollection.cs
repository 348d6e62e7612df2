namespace Welletec.Calculations.Web
{
	using Welletec.Calculations.Web.DataModels;
	using Welletec.Collections;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>Коллекция строк.</summary>
	public sealed class DataTableRowCollection : ProtectedObservableCollection<DataTableRow>
	{

		#region Constructors

		/// <summary>Создание пустой коллекции строк.</summary>
		/// <param name="table">Таблица, которая будет хранить коллекцию строк.</param>
		internal DataTableRowCollection( DataTable table )
		{
			this.Table = table;
		}
		/// <summary>Создание коллекции строк на основании коллекции объектов <see cref="DataTableRowDto"/>.</summary>
		/// <param name="data">Коллекция объектов, содержащих информацию о строках.</param>
		/// <param name="table">Таблица, которая будет хранить коллекцию строк.</param>
		internal DataTableRowCollection( IEnumerable<DataTableRowDto> data, DataTable table )
		{
			this.Table = table;
			foreach( var item in data )
				this.Add( new DataTableRow( item, table ) );
		}

		#endregion

		/// <summary>Таблица, которая хранит коллекцию строк.</summary>
		public DataTable Table { get; }

		/// <summary>Проверка, можно ли вставить новую строку в указанную позицию.</summary>
		/// <param name="index">Индекс строки, перед которой будет вставлена новая строка, начиная с 0.</param>
		/// <returns>Если строку можно вставить в указанную позицию - <see langword="true"/>; иначе <see langword="false"/>.</returns>
		public bool CanInsert( int index ) => this.Table.CanInsertRow( index );
		/// <summary>Проверка, можно ли удалить строку из указанной позиции.</summary>
		/// <param name="index">Индекс удаляемой строки, начиная с 0.</param>
		/// <returns>Если строку можно удалить из указанной позиции - <see langword="true"/>; иначе <see langword="false"/>.</returns>
		public bool CanRemove( int index ) => this.Table.CanRemoveRow( index );
		/// <summary>Вставка новой строки в указанную позицию.</summary>
		/// <param name="index">Индекс строки, перед которой будет вставлена новая строка, начиная с 0.</param>
		/// <returns>Вставленная в указанную позицию строка.</returns>
		/// <exception cref="InvalidOperationException">Если невозможно вставить строку в указанную позицию.</exception>
		public DataTableRow Insert( int index ) => this.Table.InsertRow( index );
		/// <summary>Удаление строки из указанной позиции.</summary>
		/// <param name="index">Индекс удаляемой строки, начиная с 0.</param>
		/// <returns>Если строка удалена - <see langword="true"/>; иначе <see langword="false"/>.</returns>
		/// <exception cref="InvalidOperationException">Если невозможно удалить строку из указанной позиции.</exception>
		public bool Remove( int index ) => this.Table.RemoveRow( index );
		/// <summary>Получение коллекции, хранящей сериализуемые свойства указанных строк.</summary>
		/// <returns>Коллекция, содержащая информацию о строках в коллекции.</returns>
		public List<DataTableRowDto> ToDto() => this.Select( item => item.ToDto() ).ToList();

		#region Implementation

		/// <summary>
		/// These internal members hide the public base ones, so outside code cannot change the rows
		/// without the table knowing.
		/// </summary>
		internal new void Add( DataTableRow item )
		{
			base.Add( item );
		}
		internal new void Insert( int index, DataTableRow item )
		{
			base.Insert( index, item );
		}
		internal new bool Remove( DataTableRow item )
		{
			return base.Remove( item );
		}

		#endregion

	}// class DataTableRowCollection

}// namespace Welletec.Calculations.Web
