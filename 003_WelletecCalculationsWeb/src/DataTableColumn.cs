namespace Welletec.Calculations.Web
{
	using Welletec.Calculations.Web.DataModels;

	/// <summary>Столбец таблицы.</summary>
	public sealed class DataTableColumn : ObservableObject
	{

		#region Constructors

		/// <summary>Создание столбца.</summary>
		/// <param name="table">Таблица, для которой создается столбец.</param>
		internal DataTableColumn( DataTable table )
		{
			this.Table = table;
			// New columns start 150 units wide.
			this._Width = 150;
		}
		/// <summary>Создание столбца на основании объекта <see cref="DataTableColumnDto"/>.</summary>
		/// <param name="data">Объект, содержащий информацию о столбце.</param>
		/// <param name="table">Таблица, для которой создается столбец.</param>
		internal DataTableColumn( DataTableColumnDto data, DataTable table ) : this( table )
		{
			this._Width = data.Width;
		}

		#endregion

		private int _Width;

		/// <summary>Номер столбца таблицы c 0.</summary>
		public int Index => this.Table?.Columns.IndexOf( this ) ?? -1;
		/// <summary>Таблица, для которой создается столбец.</summary>
		public DataTable Table { get; internal set; }
		/// <summary>Ширина столбца.</summary>
		public int Width
		{
			get => this._Width;
			set
			{
				if( this._Width == value ) return;
				this._Width = value;
				//
				this.OnPropertyChanged( nameof( this.Width ) );
				//
			}
		}

		/// <summary>Получение объекта, хранящего сериализуемые свойства текущего столбца.</summary>
		/// <returns>Объект, содержащий информацию о текущем столбце.</returns>
		public DataTableColumnDto ToDto() => new()
		{
			Width = this._Width
		};

	}// class DataTableColumn

}// namespace Welletec.Calculations.Web
