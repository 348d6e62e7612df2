namespace Welletec.Calculations.Web
{
	using Welletec.Calculations.Web.DataModels;

	/// <summary>Строка таблицы.</summary>
	public sealed class DataTableRow
	{

		#region Constructors

		/// <summary>Создание строки.</summary>
		/// <param name="table">Таблица, для которой создается строка.</param>
		internal DataTableRow( DataTable table )
		{
			this.Table = table;
		}
		/// <summary>Создание строки на основании объекта <see cref="DataTableRowDto"/>.</summary>
		/// <param name="data">Объект, содержащий информацию о строке.</param>
		/// <param name="table">Таблица, для которой создается строка.</param>
		internal DataTableRow( DataTableRowDto data, DataTable table ) : this( table )
		{
		}
		#endregion

		/// <summary>Номер строки таблицы c 0.</summary>
		public int Index => this.Table?.Rows.IndexOf( this ) ?? -1;
		/// <summary>Таблица, для которой создается строка.</summary>
		public DataTable Table { get; internal set; }

		/// <summary>Получение объекта, хранящего сериализуемые свойства текущей строки.</summary>
		/// <returns>Объект, содержащий информацию о текущей строке.</returns>
		public DataTableRowDto ToDto() => new();

	}// class DataTableRow

}// namespace Welletec.Calculations.Web
