namespace Welletec.Calculations.Web
{
	using Welletec.Calculations.Web.DataModels;
	using Welletec.Collections;
	using Welletec.Data;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>Коллекция доступных стилей.</summary>
	public sealed class DataTableCellStyleCollection : ProtectedObservableCollection<DataTableCellStyle>
	{

		#region Constructors

		/// <summary>Создание пустой коллекции стилей.</summary>
		/// <param name="table">Таблица, которая будет хранить коллекцию стилей.</param>
		internal DataTableCellStyleCollection( DataTable table )
		{
			this.Table = table;
		}
		/// <summary>Создание коллекции стилей на основании коллекции объектов <see cref="DataTableCellStyleDto"/>.</summary>
		/// <param name="data">Коллекция объектов, содержащих информацию о стилях.</param>
		/// <param name="table">Таблица, которая будет хранить коллекцию стилей.</param>
		internal DataTableCellStyleCollection( IEnumerable<DataTableCellStyleDto> data, DataTable table )
		{
			this.Table = table;
			foreach( var item in data )
				this.Add( new DataTableCellStyle( item, table ) );
		}

		#endregion

		/// <summary>Таблица, которая хранит коллекцию стилей.</summary>
		public DataTable Table { get; }

		/// <summary>Получение стиля из коллекции по его имени.</summary>
		/// <param name="name">Имя стиля.</param>
		/// <returns>Стиль с заданным именем.</returns>
		/// <exception cref="ArgumentOutOfRangeException">В случае, если стиля с заданным именем в коллекции не существует.</exception>
		public DataTableCellStyle this[string name]
		{
			get
			{
				DataTableCellStyle style = this.GetStyleByName( name );
				if( style is not null ) return style;
				//
				throw new ArgumentOutOfRangeException( nameof( name ) );
			}
		}

		/// <summary>Добавление нового стиля в коллекцию.</summary>
		/// <remarks>Если стиль *уже* есть в коллекции, новый не добавляется, а текущая ссылка возвращается методом.</remarks>
		/// <param name="name">Еникальное имя добавляемого стиля.</param>
		/// <returns>Объект, добавленный в коллекцию (или существующий в коллекции ранее).</returns>
		/// <exception cref="ArgumentNullException">Пустой или <see langword="null"/> параметр <paramref name="name"/>.</exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// Если имя <paramref name="name"/> содержит символы, отличные от букв, цифр, подчеркивания, пробела и точки.
		/// </exception>
		public DataTableCellStyle Add( string name )
		{
			if( string.IsNullOrEmpty( name ) ) throw new ArgumentNullException( nameof( name ) );
			//
			DataTableCellStyle style = this.GetStyleByName( name );
			if( style is null )
			{
				style = new DataTableCellStyle( name, this.Table );
				this.Add( style );
			}
			return style;
		}
		/// <summary>Проверка наличия заданного стиля в таблице по его имени.</summary>
		/// <param name="name">Имя стиля для поиска.</param>
		/// <returns>Если стиль с заданным именем есть в таблице - <see langword="true"/>; иначе - <see langword="false"/>.</returns>
		public bool Contains( string name ) =>
			this.GetStyleByName( name ) is not null;
		/// <summary>Получение позиции объекта <see cref="DataTableCellStyle"/> в коллекции.</summary>
		/// <param name="name">Имя стиля, для элемента которого требуется получить позицию в коллекции.</param>
		/// <returns>Позиция объекта <see cref="DataTableCellStyle"/> по его имени в коллекции, или "-1", если объекта с таким именем в коллекции нет.</returns>
		public int IndexOf( string name )
		{
			DataTableCellStyle style = this.GetStyleByName( name );
			if( style is not null ) return base.IndexOf( style );
			//
			return -1;
		}
		/// <summary>Удаление заданного стиля из коллекции.</summary>
		/// <param name="style">Стиль, который нужно удалить.</param>
		/// <returns>Если стиль удален - <see langword="true"/>; иначе - <see langword="false"/>.</returns>
		public bool Remove( DataTableCellStyle style )
		{
			if( style is null ) return false;

			if( !( this.Contains( style ) ) ) return false;

			// The style is detached from the table and cleared from every cell that uses it before
			// it leaves the collection.
			style.Table = null;
			this.RemoveStyleFromCells( style );

			return base.Remove( style );
		}
		/// <summary>Удаление заданного стиля из коллекции по его имени.</summary>
		/// <param name="name">Имя стиля, который нужно удалить.</param>
		/// <returns>Если стиль удален - <see langword="true"/>; иначе - <see langword="false"/>.</returns>
		public bool Remove( string name )
		{
			DataTableCellStyle style = this.GetStyleByName( name );
			if( style is not null )
			{
				style.Table = null;
				this.RemoveStyleFromCells( style );

				return base.Remove( style );
			}
			else
				return false;
		}
		/// <summary>Получение коллекции, хранящей сериализуемые свойства указанных стилей.</summary>
		/// <returns>Коллекция, содержащая информацию о стилях в коллекции.</returns>
		public List<DataTableCellStyleDto> ToDto() => this.Select( item => item.ToDto() ).ToList();

		#region Impementation

		private DataTableCellStyle GetStyleByName( string name )
		{
			// Names are compared case-sensitively, and the first match wins.
			return this.FirstOrDefault( item => item.Name == name );
		}

		private void RemoveStyleFromCells( DataTableCellStyle style )
		{
			// Cells are compared by reference to the style object, not by name.
			var cells = this.Table.Cells
				.SelectMany( row => row, ( row, cell ) => ( row, cell ) )
				.Where( entry => entry.cell.Style == style )
				.Select( entry => entry.cell );
			foreach( var cell in cells )
				cell.Style = null;
		}

		#endregion

	}// class DataTableCellStyleCollection

}// namespace Welletec.Calculations.Web
