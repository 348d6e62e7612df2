namespace Welletec.Calculations.Web
{
	using Welletec.Calculations.Web.DataModels;
	using Welletec.Data;
	using System;

	/// <summary>Ячейка таблицы.</summary>
	public sealed class DataTableCell : ObservableObject
	{

		#region Constructors

		/// <summary>Создание ячейки.</summary>
		internal DataTableCell( DataTableRow row, DataTableColumn col )
		{
			this.Row = row;
			this.Column = col;

			this.Id = string.Empty;

			this._Style = null;
			this._RowSpan = 1;
			this._ColumnSpan = 1;
			this._IsMerged = false;
			this._Value = string.Empty;
		}
		/// <summary>Создание ячейки на основании объекта <see cref="DataTableCellDto"/>.</summary>
		/// <param name="data">Объект, содержащий информацию о ячейке.</param>
		/// <param name="row">Строка, которая будет хранить ячейку.</param>
		/// <param name="col">Столбец, которая будет хранить ячейку.</param>
		internal DataTableCell( DataTableCellDto data, DataTableRow row, DataTableColumn col ) : this( row, col )
		{
			this.Id = data.Id;

			if( !( string.IsNullOrEmpty( data.Style ) ) )
			{
				// A style name missing from the table is added as a new default style, so loading
				// always resolves a named style.
				this._Style = this.Row.Table.Styles.Contains( data.Style ) ?
					this.Row.Table.Styles[data.Style] :
					this.Row.Table.Styles.Add( data.Style );
			}
			this._RowSpan = data.RowSpan;
			this._ColumnSpan = data.ColumnSpan;
			this._IsMerged = data.IsMerged;
			this._Value = data.Value;
		}

		#endregion

		/// <summary>Строка, в которой хранится ячейка.</summary>
		public DataTableRow Row { get; }
		/// <summary>Столбец, в котором хранится ячейка.</summary>
		public DataTableColumn Column { get; }

		/// <summary>Уникальный идентификатор ячейки.</summary>
		public string Id { get; set; }

		/// <summary>Стиль, используемый для отображения ячейки.</summary>
		public DataTableCellStyle Style
		{
			get => this._Style;
			set
			{
				if( this.Style == value ) return;
				this._Style = value;
				//
				this.OnPropertyChanged( nameof( this.Style ) );
				//
			}
		}
		/// <summary>Количество строк, в котором хранится ячейка.</summary>
		public int RowSpan
		{
			get => this._RowSpan;
			internal set 
			{
				if( this._RowSpan == value ) return;
				this._RowSpan = value;
				//
				this.OnPropertyChanged( nameof( this.RowSpan ) );
				//
			}
		}
		/// <summary>Количество столбцов, в котором хранится ячейка.</summary>
		public int ColumnSpan
		{
			get => this._ColumnSpan;
			internal set 
			{
				if( this._ColumnSpan == value ) return;
				this._ColumnSpan = value;
				//
				this.OnPropertyChanged( nameof( this.ColumnSpan ) );
				//
			}
		}
		/// <summary>Объединена ли данная ячейка с другой.</summary>
		public bool IsMerged
		{
			get => this._IsMerged;
			internal set 
			{
				if( this._IsMerged == value ) return;
				this._IsMerged = value;
				if( this._IsMerged )
				{
					// A merged cell carries no span of its own; its area belongs to the anchor
					// cell that absorbed it.
					this.ColumnSpan = 1;
					this.RowSpan = 1;
				}
				//
				this.OnPropertyChanged( nameof( this.IsMerged ) );
				//
			}
		}
		/// <summary>Значение ячейки.</summary>
		public string Value
		{
			get => this._Value;
			set
			{
				if( this._Value == value ) return;
				this._Value = value;
				//
				this.OnPropertyChanged( nameof( this.Value ) );
				//
			}
		}

		/// <summary>Проверка, можно ли объединить текущую ячейку с ячейкой, расположенной с заданной стороны.</summary>
		/// <param name="direction">Сторона, по которой следует объединить текущую ячейку с ячейкой с этой же стороны.</param>
		/// <returns>
		/// Если можно объединить текущую ячейку с ячейкой, расположенной с заданной стороны, - <see langword="true"/>; 
		/// иначе - <see langword="false"/>.
		/// </returns>
		public bool CanMergeWith( Edge direction )
		{
			if( this.Row.Table == null || this.Column.Table == null ) return false;
			//
			if( this.Style is not null && ( Style.Name == DataTableCellStyle.CHECK_NAME || Style.Name == DataTableCellStyle.DATA_NAME || Style.Name == DataTableCellStyle.COMMENT_NAME ) ) return false;

			int row = this.Row.Index;
			int col = this.Column.Index;
			var table = this.Row.Table;

			// The block anchored at cell [0,0] can never merge further; any cell inside its span
			// is refused here.
			var baseCell = table[0, 0];
			if( row <= baseCell.RowSpan - 1 && col <= baseCell.ColumnSpan - 1 ) return false;

			switch( direction )
			{
				case Edge.Left:
					if( col == 0 ) return false;
					// Cells are indexed as Cells[row][column], so the left neighbour is one column
					// back in the same row.
					var leftCell = table.Cells[row][col - 1];
					if( leftCell.Style != this.Style ) return false;
					// An unmerged neighbour must span the same number of rows, or the merged block
					// would not be rectangular.
					if( !( leftCell.IsMerged ) ) return leftCell.RowSpan == this.RowSpan;
					//
					var leftMergingCell = leftCell.GetMergingCell();
					// A merged neighbour belongs to a block; that block must start on this row and
					// have the same height.
					return leftMergingCell.Row.Index == row && leftMergingCell.RowSpan == this.RowSpan;
				case Edge.Top:
					if( row == 0 ) return false;
					var topCell = table.Cells[row - 1][col];
					if( topCell.Style != this.Style ) return false;
					if( !( topCell.IsMerged ) ) return topCell.ColumnSpan == this.ColumnSpan;
					//
					var topMergingCell = topCell.GetMergingCell();
					return topMergingCell.Column.Index == col && topMergingCell.ColumnSpan == this.ColumnSpan;
				case Edge.Right:
					// The right neighbour starts after this cell's full span; for a cell at column
					// 1 with ColumnSpan 2 it is at column 3.
					if( col + this.ColumnSpan == table.Columns.Count ) return false;
					var rightCell = table.Cells[row][col + this.ColumnSpan];
					if( rightCell.Style != this.Style ) return false;
					// Only an unmerged cell can be absorbed from the right or below, because its
					// own span is added to this cell.
					return !( rightCell.IsMerged ) && rightCell.RowSpan == this.RowSpan;
				case Edge.Bottom:
					if( row + this.RowSpan == table.Rows.Count ) return false;
					var bottomCell = table.Cells[row + this.RowSpan][col];
					if( bottomCell.Style != this.Style ) return false;
					return !( bottomCell.IsMerged ) && bottomCell.ColumnSpan == this.ColumnSpan;
				default:
					return false;
			}
		}
		/// <summary>Проверка, можно ли разобъединить данную ячейку.</summary>
		/// <returns>Если ячейку можно разобъединить - <see langword="true"/>; иначе - <see langword="false"/>.</returns>
		public bool CanUnMerge()
		{
			if( this.Row.Table == null || this.Column.Table == null ) return false;
			if( this.Style is not null && ( Style.Name == DataTableCellStyle.BASE_NAME || Style.Name == DataTableCellStyle.COMMENT_NAME ) ) return false;

			// Only an anchor cell that spans more than one row or column can be split again.
			return !( this.IsMerged ) && ( this.RowSpan > 1 || this.ColumnSpan > 1 );
		}
		/// <summary>Получение ячейки, в которой хранится данная ячейка.</summary>
		/// <returns>Ячейка, в которой хранится данная ячейка.</returns>
		public DataTableCell GetMergingCell()
		{
			var table = this.Row.Table;
			if( table == null ) return this;
			if( !( this.IsMerged ) ) return this;

			int colNumber = this.Column.Index;
			int rowNumber = this.Row.Index;

			// Walk upward in the same column; the first unmerged cell found either covers this row
			// through its RowSpan or ends the search.
			for( int row = rowNumber - 1; row >= 0; row-- )
			{
				DataTableCell curCell = table.Cells[row][colNumber];
				if( !( curCell.IsMerged ) )
				{
					// The upward cell ends before this row: a cell at row 1 with RowSpan 2 covers
					// rows 1 and 2 only, so row 3 is not inside it.
					if( row + curCell.RowSpan <= rowNumber ) break;
					//
					return curCell;
				}
			}

			// No covering cell above, so resolve the left neighbour's block and keep it only if
			// its column span reaches this column.
			if( colNumber > 0 )
			{
				DataTableCell leftMergingCell = table.Cells[rowNumber][colNumber - 1].GetMergingCell();
				if( leftMergingCell != null && ( leftMergingCell.Column.Index + leftMergingCell.ColumnSpan ) > colNumber )
					return leftMergingCell;
			}

			// A merged cell with no covering block found returns itself.
			return this;
		}
		/// <summary>Объединение текущей ячейки с ячейкой, расположенной с заданной стороны.</summary>
		/// <remarks>Для объединения нужно использовать метод <see cref="DataTableCell.CanMergeWith"/>. </remarks>
		/// <param name="direction">Сторона, по которой следует объединить текущую ячейку с ячейкой с этой же стороны.</param>
		public void MergeWith( Edge direction )
		{
			if( !( this.CanMergeWith( direction ) ) ) return;
			if( this.Row.Table == null || this.Column.Table == null ) return;

			int rowNumber = this.Row.Index;
			int colNumber = this.Column.Index;
			var table = this.Column.Table;
			switch( direction )
			{
				case Edge.Left:
					DataTableCell lcell = table.Cells[rowNumber][colNumber - 1];
					// Spans are kept only on the anchor cell of a block, so a merged neighbour is
					// resolved to its anchor before its span grows.
					if( lcell.IsMerged ) lcell = lcell.GetMergingCell();
					lcell.ColumnSpan += this.ColumnSpan;
					// Setting IsMerged resets this cell's spans to 1 after its span has already
					// been added to the anchor.
					this.IsMerged = true;
					if( !string.IsNullOrEmpty( this.Value ) )
						lcell.Value += " " + this.Value;
					break;
				case Edge.Top:
					DataTableCell tcell = table.Cells[rowNumber - 1][colNumber];
					if( tcell.IsMerged ) tcell = tcell.GetMergingCell();
					tcell.RowSpan += this.RowSpan;
					this.IsMerged = true;
					if( !string.IsNullOrEmpty( this.Value ) )
						tcell.Value += " " + this.Value;
					break;
				case Edge.Right:
					DataTableCell rcell = table.Cells[rowNumber][colNumber + this.ColumnSpan];
					this.ColumnSpan += rcell.ColumnSpan;
					if( !string.IsNullOrEmpty( rcell.Value ) )
						this.Value += " " + rcell.Value;
					// IsMerged is set only after reading the right cell's span and value, because
					// setting it resets the spans to 1.
					rcell.IsMerged = true;
					return;
				case Edge.Bottom:
					DataTableCell bcell = table.Cells[rowNumber + this.RowSpan][colNumber];
					this.RowSpan += bcell.RowSpan;
					if( !string.IsNullOrEmpty( bcell.Value ) )
						this.Value += " " + bcell.Value;
					bcell.IsMerged = true;
					break;
			}
		}
		/// <summary>Разобъединение данной ячейки.</summary>
		public void UnMerge()
		{
			if( !( this.CanUnMerge() ) ) return;
			if( this.Row.Table == null || this.Column.Table == null ) return;

			int rn = this.Row.Index;
			int cn = this.Column.Index;
			var table = this.Row.Table;

			// Every cell in the block, the anchor included, is unmarked before the anchor's spans
			// are reset to 1.
			for( int r = rn; r <= rn + this.RowSpan - 1; r++ )
				for( int c = cn; c <= cn + this.ColumnSpan - 1; c++ )
					table.Cells[r][c].IsMerged = false;

			this.RowSpan = 1;
			this.ColumnSpan = 1;
		}
		/// <summary>Получение объекта, хранящего сериализуемые свойства текущей ячейки.</summary>
		/// <returns>Объект, содержащий информацию о текущей ячейке.</returns>
		public DataTableCellDto ToDto() => new()
		{
			Id = this.Id,
			Style = this._Style?.Name ?? string.Empty,
			RowSpan = this._RowSpan,
			ColumnSpan = this._ColumnSpan,
			IsMerged = this._IsMerged,
			Value = this._Value
		};

		#region Implementation

		private int _RowSpan;
		private int _ColumnSpan;
		private bool _IsMerged;
		private DataTableCellStyle _Style;
		private string _Value;

		#endregion

	}// class DataTableCell

}// namespace Welletec.Calculations.Web
