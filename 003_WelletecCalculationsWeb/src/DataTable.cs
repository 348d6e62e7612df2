/*
 * Holds an editable grid of styled cells, built from a DataTableDto and turned back into one by
 * ToDto. Cell [0,0] anchors a header block that spans several rows and columns. The header's last
 * row and last column hold check cells, the cells below and right of the header are data cells
 * with generated ids, and the last row is a comment that spans the full width. Row and column
 * inserts and removals keep this layout by restyling new cells, growing or shrinking anchor spans
 * and flagging covered cells as merged. InsertRow, RemoveRow and InsertColumn throw when their
 * matching Can… check fails.
 */
using Welletec.Calculations.Web.DataModels;

namespace Welletec.Calculations.Web;

/// <summary>
/// Cells is stored row by row, each row a list in column order, parallel to Rows and Columns.
/// Merged regions are expressed by span and merge flags on cells, not by the shape of the lists.
/// </summary>
public class DataTable
{
    #region Consts

    /// <summary>
    /// Style names are keys into Styles, assigned by role: base for the header anchor, topheader
    /// and leftheader for the header bands, check for the header's last row and column, data for
    /// value cells and comment for the bottom row.
    /// </summary>
    public const string BASE_STYLE_NAME = "base";
    public const string LEFTHEADER_STYLE_NAME = "leftheader";
    public const string TOPHEADER_STYLE_NAME = "topheader";
    public const string DATA_STYLE_NAME = "data";
    public const string CHECK_STYLE_NAME = "check";
    public const string COMMENT_STYLE_NAME = "comment";

    #endregion Consts

    #region Constructors

    /// <summary>
    /// Starts from the default 4-row, 3-column layout built by GetDefaultDto.
    /// </summary>
    public DataTable() : this(GetDefaultDto())
    {
    }

    public DataTable(DataTableDto data)
    {
        // Styles, rows and columns are created first, each with a back-reference to this table,
        // because every cell is then bound to an existing row and column object.
        Styles = new DataTableCellStyleCollection(data.Styles, this);
        Rows = new DataTableRowCollection(data.Rows, this);
        Columns = new DataTableColumnCollection(data.Columns, this);
        Cells = new List<List<DataTableCell>>();

        // Throws FormatException when the DTO has more cell rows than row entries, or when a row
        // has more cells than column entries.
        for (int rowIndex = 0; rowIndex < data.Cells.Count; rowIndex++)
        {
            if (rowIndex >= data.Rows.Count)
                throw new FormatException(Resources.DataHasErrors);

            DataTableRow row = Rows[rowIndex];
            var rowCells = new List<DataTableCell>();
            List<DataTableCellDto> cellsDtos = data.Cells[rowIndex];

            for (int columnIndex = 0; columnIndex < cellsDtos.Count; columnIndex++)
            {
                if (columnIndex >= data.Columns.Count)
                    throw new FormatException(Resources.DataHasErrors);

                DataTableColumn column = Columns[columnIndex];
                rowCells.Add(new DataTableCell(cellsDtos[columnIndex], row, column));
            }

            Cells.Add(rowCells);
        }
    }

    #endregion Constructors

    #region Properties

    public DataTableColumnCollection Columns { get; private set; }

    public DataTableRowCollection Rows { get; private set; }

    public DataTableCellStyleCollection Styles { get; private set; }

    /// <summary>
    /// Cells[r][c] is the cell in row r, column c; visibility is widened beyond private so other
    /// types in the assembly can reach the storage.
    /// </summary>
    protected internal List<List<DataTableCell>> Cells { get; }

    public DataTableCell this[int rowIndex, int columnIndex]
    {
        get
        {
            // Bounds are checked against Rows.Count and Columns.Count, so valid indexes run from
            // zero to count minus one.
            if (rowIndex < 0 || rowIndex > Rows.Count - 1)
            {
                throw new ArgumentOutOfRangeException(nameof(rowIndex));
            }

            if (columnIndex < 0 || columnIndex > Columns.Count - 1)
            {
                throw new ArgumentOutOfRangeException(nameof(columnIndex));
            }

            return Cells[rowIndex][columnIndex];
        }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Mirrors the constructor, so a table built from the returned DTO has the same styles, rows,
    /// columns and cells.
    /// </summary>
    public DataTableDto ToDto() => new()
    {
        Styles = Styles.ToDto(),
        Rows = Rows.ToDto(),
        Columns = Columns.ToDto(),
        Cells = Cells.Select(row => row.Select(cell => cell.ToDto()).ToList()).ToList()
    };

    /// <summary>
    /// Default layout: the anchor at [0,0] spans 2 rows and 2 columns, so [0,1], [1,0] and [1,1]
    /// are merged. [0,2] heads the single data column and [1,2] is its check; [2,0] heads the
    /// single data row and [2,1] is its check. [2,2] is the only data cell and gets a fresh id, and
    /// row 3 is a comment spanning all 3 columns.
    /// </summary>
    private static DataTableDto GetDefaultDto()
    {
        return new DataTableDto
        {
            Styles =
            [
                new() { Name = BASE_STYLE_NAME },
                new() { Name = LEFTHEADER_STYLE_NAME },
                new() { Name = TOPHEADER_STYLE_NAME },
                new() { Name = CHECK_STYLE_NAME },
                new() { Name = DATA_STYLE_NAME },
                new() { Name = COMMENT_STYLE_NAME }
            ],
            Columns =
            [
                new() { Width = 150 },
                new() { Width = 150 },
                new() { Width = 150 }
            ],
            Rows =
            [
                new(),
                new(),
                new(),
                new()
            ],
            Cells =
            [
                [
                    new()
                    {
                        Style = BASE_STYLE_NAME,
                        ColumnSpan = 2,
                        RowSpan = 2,
                        Value = "Заголовок"
                    },
                    new()
                    {
                        Style = TOPHEADER_STYLE_NAME,
                        ColumnSpan = 1,
                        RowSpan = 1,
                        IsMerged = true
                    },
                    new()
                    {
                        Style = TOPHEADER_STYLE_NAME,
                        ColumnSpan = 1,
                        RowSpan = 1,
                        Value = "Заголовок"
                    }
                ],
                [
                    new()
                    {
                        Style = TOPHEADER_STYLE_NAME,
                        ColumnSpan = 1, RowSpan = 1,
                        IsMerged = true
                    },
                    new()
                    {
                        Style = TOPHEADER_STYLE_NAME,
                        ColumnSpan = 1, RowSpan = 1,
                        IsMerged = true
                    },
                    new()
                    {
                        Style = CHECK_STYLE_NAME,
                        ColumnSpan = 1, RowSpan = 1,
                        Value = "Input_1 > 0.0"
                    }
                ],
                [
                    new()
                    {
                        Style = LEFTHEADER_STYLE_NAME,
                        ColumnSpan = 1, RowSpan = 1,
                        Value = "Заголовок"
                    },
                    new()
                    {
                        Style = CHECK_STYLE_NAME,
                        ColumnSpan = 1,
                        RowSpan = 1,
                        Value = "Input_2 > 0.0"
                    },
                    new()
                    {
                        Style = DATA_STYLE_NAME,
                        Id = Guid.NewGuid().ToString("N"),
                        ColumnSpan = 1, RowSpan = 1
                    }
                ],
                [
                    new()
                    {
                        Style = COMMENT_STYLE_NAME,
                        ColumnSpan = 3,
                        RowSpan = 1,
                        Value = "Комментарий"
                    },
                    new()
                    {
                        Style = COMMENT_STYLE_NAME,
                        ColumnSpan = 1, RowSpan = 1,
                        IsMerged = true
                    },
                    new()
                    {
                        Style = COMMENT_STYLE_NAME,
                        ColumnSpan = 1, RowSpan = 1,
                        IsMerged = true
                    }
                ]
            ]
        };
    }

    /// <summary>
    /// A row may be inserted before any existing row, at 0 through Rows.Count - 1; inserting after
    /// the last row, the comment row, is refused.
    /// </summary>
    internal bool CanInsertRow(int index)
    {
        if (index < 0)
        {
            return false;
        }

        if (index >= Rows.Count)
        {
            return false;
        }

        return true;
    }

    internal DataTableRow InsertRow(int index)
    {
        if (!CanInsertRow(index))
        {
            throw new InvalidOperationException("Невозможно вставить ряд с указанным индексом.");
        }

        DataTableRow row = new(this);
        List<DataTableCell> cells = [];
        // Index 0 and the slot just before the last row skip the span-extension pass; for index 0
        // the second pass moves the anchor instead.
        bool isMiddleInsert = index != 0 && index != Rows.Count - 1;
        foreach (DataTableColumn column in Columns)
        {
            DataTableCell cell = new(row, column);
            cells.Add(cell);
            if (isMiddleInsert)
            {
                // The cell directly above the insertion point is inspected. If it spans rows, or
                // it and the cell now at index are both merged, the new cell may lie inside a
                // merged region whose anchor GetMergingCell returns.
                DataTableCell staticTopCell = Cells[index - 1][column.Index];
                if (staticTopCell.RowSpan > 1 || staticTopCell.IsMerged && Cells[index][column.Index].IsMerged)
                {
                    DataTableCell mergedCell = staticTopCell.GetMergingCell();
                    // The new cell is merged when the anchor's RowSpan reaches the insertion
                    // point. Example: the default anchor at row 0 has RowSpan 2, and inserting at
                    // index 1 passes 2 >= 1 - 0. Only the anchor's own column increments RowSpan,
                    // so the span grows once per insert (to 3 here), not once per covered column.
                    if (mergedCell.RowSpan >= index - mergedCell.Row.Index)
                    {
                        cell.IsMerged = true;
                        if (mergedCell.Column == column)
                        {
                            mergedCell.RowSpan++;
                        }
                    }
                }
            }
        }

        // Styles are assigned in a second pass. It reads cells[0] and Cells[0][0], which the
        // column-0 iteration may have just changed, so column order in the list matters.
        foreach (DataTableCell cell in cells)
        {
            if (index == 0)
            {
                // An insert at the top moves the anchor into the new row. The new column-0 cell
                // takes the old anchor's value and spans one more row, and the old anchor becomes
                // an empty, merged topheader cell.
                if (cell.Column.Index == 0)
                {
                    DataTableCell topCell = Cells[0][0];
                    cell.Value = topCell.Value;
                    cell.ColumnSpan = topCell.ColumnSpan;
                    cell.RowSpan = topCell.RowSpan + 1;
                    cell.Style = Styles[BASE_STYLE_NAME];
                    topCell.Value = string.Empty;
                    topCell.ColumnSpan = 1;
                    topCell.RowSpan = 1;
                    topCell.Style = Styles[TOPHEADER_STYLE_NAME];
                    topCell.IsMerged = true;
                }
                else
                {
                    // cells[0] is the new anchor set earlier in this loop, and any column it spans
                    // is marked merged.
                    DataTableCell headerCell = cells[0];
                    cell.Style = Styles[TOPHEADER_STYLE_NAME];
                    if (cell.Column.Index <= headerCell.ColumnSpan - 1)
                    {
                        cell.IsMerged = true;
                    }
                }
            }
            else
            {
                DataTableCell headerCell = Cells[0][0];
                // The anchor's RowSpan may already have grown in the first pass, so an index
                // inside the header band gets topheader. Otherwise the column decides: left of the
                // header's last column is leftheader, that column is check, and columns past the
                // header become data with a new 32-digit hex id.
                if (index <= headerCell.RowSpan - 1)
                {
                    cell.Style = Styles[TOPHEADER_STYLE_NAME];
                }
                else if (cell.Column.Index < headerCell.ColumnSpan - 1)
                {
                    cell.Style = Styles[LEFTHEADER_STYLE_NAME];
                }
                else if (cell.Column.Index == headerCell.ColumnSpan - 1)
                {
                    cell.Style = Styles[CHECK_STYLE_NAME];
                }
                else
                {
                    cell.Id = Guid.NewGuid().ToString("N");
                    cell.Style = Styles[DATA_STYLE_NAME];
                }
            }
        }

        // The row enters Cells and Rows only after both passes, so Cells[index] and Cells[index -
        // 1] above still refer to the layout before the insert.
        Cells.Insert(index, cells);
        Rows.Insert(index, row);

        return row;
    }

    /// <summary>
    /// Keeps the layout valid: 4 rows is the minimum, and the last (comment) row can't be removed.
    /// Index 0 stays while the header spans only 2 rows, and the header's last row, holding checks,
    /// always stays. The only remaining data row also stays: with 5 rows and RowSpan 3, 5 - 3 == 2,
    /// so index 3 is refused.
    /// </summary>
    internal bool CanRemoveRow(int index)
    {
        if (Rows.Count == 4)
        {
            return false;
        }

        if (index < 0)
        {
            return false;
        }

        if (index >= Rows.Count - 1)
        {
            return false;
        }

        DataTableCell headerCell = Cells[0][0];
        if (index == 0 && headerCell.RowSpan == 2)
        {
            return false;
        }

        if (index == headerCell.RowSpan - 1)
        {
            return false;
        }

        if (index >= headerCell.RowSpan && Rows.Count - headerCell.RowSpan == 2)
        {
            return false;
        }

        return true;
    }

    internal bool RemoveRow(int index)
    {
        if (!CanRemoveRow(index))
        {
            throw new InvalidOperationException("Невозможно удалить ряд с указанным индексом.");
        }

        // When the anchor's row is removed, the row below inherits it in the RowSpan branch of the
        // loop, so its column-0 cell gets the base style first.
        if (index == 0)
        {
            Cells[1][0].Style = Styles[BASE_STYLE_NAME];
        }

        DataTableRow removingRow = Rows[index];
        // Columns are walked from last to first, so the column-0 cell, which may anchor merged
        // cells to its right in this row, is handled last.
        for (int columnIndex = Columns.Count - 1; columnIndex >= 0; columnIndex--)
        {
            DataTableCell cell = Cells[index][columnIndex];
            if (cell.IsMerged)
            {
                // A merged cell shortens its region by one row. Only the cell in the anchor's
                // column decrements RowSpan, so the span drops once.
                DataTableCell mergedCell = cell.GetMergingCell();
                if (mergedCell.Column == cell.Column)
                {
                    mergedCell.RowSpan--;
                }
            }
            else if (cell.RowSpan > 1)
            {
                // A removed anchor hands its region to the cell directly below, which becomes an
                // unmerged anchor with one row less. Example: RowSpan 3 and ColumnSpan 2 give the
                // cell below RowSpan 2 and ColumnSpan 2.
                DataTableCell mergingCell = Cells[index + 1][cell.Column.Index];
                mergingCell.Value = cell.Value;
                mergingCell.RowSpan = cell.RowSpan - 1;
                mergingCell.ColumnSpan = cell.ColumnSpan;
                mergingCell.IsMerged = false;
            }

            Cells[index].Remove(cell);
        }

        // Once its cells are removed the emptied row list is dropped, and the row object is
        // detached from this table before it leaves the collection.
        Cells.RemoveAt(index);
        removingRow.Table = null;
        Rows.Remove(removingRow);
        return true;
    }

    internal bool CanInsertColumn(int index)
    {
        // Columns may also be appended at index Columns.Count, after the last column.
        if (index < 0 || index > Columns.Count)
        {
            return false;
        }

        return true;
    }

    internal DataTableColumn InsertColumn(int index)
    {
        if (!CanInsertColumn(index))
        {
            throw new InvalidOperationException("Невозможно вставить колонку с указанным индексом.");
        }

        DataTableColumn column = new(this);

        List<DataTableCell> cells = [];
        bool isMiddleInsert = index != 0 && index != Columns.Count;

        int rowIndex = 0;
        foreach (List<DataTableCell> row in Cells)
        {
            DataTableCell cell = new(Rows[rowIndex], column);
            cells.Add(cell);
            if (isMiddleInsert)
            {
                DataTableCell staticLeftCell = row[index - 1];
                // This is the InsertRow span check turned sideways. The cell to the left decides
                // whether the new cell falls inside a merged region, and only the anchor's row
                // increments ColumnSpan. Example: with the comment anchor at column 0 and
                // ColumnSpan 3, inserting at index 1 passes 3 >= 1 - 0, so the new cell is merged.
                if (staticLeftCell.ColumnSpan > 1 || staticLeftCell.IsMerged && row[index].IsMerged)
                {
                    DataTableCell mergedCell = staticLeftCell.GetMergingCell();
                    if (mergedCell.ColumnSpan >= index - mergedCell.Column.Index)
                    {
                        cell.IsMerged = true;
                        if (mergedCell.Row.Index == rowIndex)
                        {
                            mergedCell.ColumnSpan++;
                        }
                    }
                }
            }

            rowIndex++;
        }

        foreach (DataTableCell cell in cells)
        {
            if (index == 0)
            {
                // An insert at column 0 moves both the header anchor in row 0 and the comment
                // anchor in the last row into the new column. Each spans one more column, and the
                // old cells become empty merged cells.
                if (cell.Row.Index == 0)
                {
                    DataTableCell leftCell = Cells[0][0];
                    cell.Value = leftCell.Value;
                    cell.ColumnSpan = leftCell.ColumnSpan + 1;
                    cell.RowSpan = leftCell.RowSpan;
                    cell.Style = Styles[BASE_STYLE_NAME];
                    leftCell.Value = string.Empty;
                    leftCell.ColumnSpan = 1;
                    leftCell.RowSpan = 1;
                    leftCell.Style = Styles[TOPHEADER_STYLE_NAME];
                    leftCell.IsMerged = true;
                }
                else if (cell.Row.Index == Rows.Count - 1)
                {
                    DataTableCell leftCell = Cells[cell.Row.Index][0];
                    cell.Value = leftCell.Value;
                    cell.ColumnSpan = leftCell.ColumnSpan + 1;
                    cell.RowSpan = leftCell.RowSpan;
                    cell.Style = Styles[COMMENT_STYLE_NAME];
                    leftCell.Value = string.Empty;
                    leftCell.ColumnSpan = 1;
                    leftCell.RowSpan = 1;
                    leftCell.Style = Styles[COMMENT_STYLE_NAME];
                    leftCell.IsMerged = true;
                }
                else
                {
                    // cells[0] is the new header anchor set in the row-0 iteration. Rows it covers
                    // become merged topheader cells, and the rows between them and the comment row
                    // get leftheader.
                    DataTableCell topCell = cells[0];
                    if (cell.Row.Index <= topCell.RowSpan - 1)
                    {
                        cell.Style = Styles[TOPHEADER_STYLE_NAME];
                        cell.IsMerged = true;
                    }
                    else
                    {
                        cell.Style = Styles[LEFTHEADER_STYLE_NAME];
                    }
                }
            }
            else
            {
                DataTableCell headerCell = Cells[0][0];
                // An index inside the header's columns, where ColumnSpan may already have grown in
                // the first pass, adds a left-header column: topheader in the header rows, comment
                // in the last row and leftheader elsewhere.
                if (index <= headerCell.ColumnSpan - 1)
                {
                    if (cell.Row.Index <= headerCell.RowSpan - 1)
                    {
                        cell.Style = Styles[TOPHEADER_STYLE_NAME];
                    }
                    else if (cell.Row.Index == Rows.Count - 1)
                    {
                        cell.Style = Styles[COMMENT_STYLE_NAME];
                    }
                    else
                    {
                        cell.Style = Styles[LEFTHEADER_STYLE_NAME];
                    }
                }
                else if (cell.Row.Index < headerCell.RowSpan - 1)
                {
                    // For a column past the header, rows above the header's last row get topheader
                    // and the header's last row holds this column's check. Rows below become data
                    // cells with new ids.
                    cell.Style = Styles[TOPHEADER_STYLE_NAME];
                }
                else if (cell.Row.Index == headerCell.RowSpan - 1)
                {
                    cell.Style = Styles[CHECK_STYLE_NAME];
                }
                else if (cell.Row.Index == Rows.Count - 1)
                {
                    cell.Style = Styles[COMMENT_STYLE_NAME];
                    // An append at the right end skips the first pass, so here the comment cell is
                    // merged and the comment anchor at column 0 grows by one column.
                    if (index >= Columns.Count)
                    {
                        cell.IsMerged = true;
                        Cells[Rows.Count - 1][0].ColumnSpan++;
                    }
                }
                else
                {
                    cell.Style = Styles[DATA_STYLE_NAME];
                    cell.Id = Guid.NewGuid().ToString("N");
                }
            }
        }

        // Cells enter each row list only after styling, so the row[index] reads above still see
        // the layout before the insert.
        rowIndex = 0;
        foreach (List<DataTableCell> row in Cells)
        {
            row.Insert(index, cells[rowIndex]);
            rowIndex++;
        }

        Columns.Insert(index, column);

        return column;
    }

    /// <summary>
    /// Column rules that mirror CanRemoveRow: 3 columns is the minimum, and column 0 stays while
    /// the header spans only 2 columns. The header's last column, holding row checks, always stays,
    /// as does the only data column: with 4 columns and ColumnSpan 3, 4 - 3 == 1, so index 3 is
    /// refused.
    /// </summary>
    internal bool CanRemoveColumn(int index)
    {
        if (Columns.Count == 3)
        {
            return false;
        }

        if (index < 0 || index >= Columns.Count)
        {
            return false;
        }

        DataTableCell headerCell = Cells[0][0];
        if (index == 0 && headerCell.ColumnSpan == 2)
        {
            return false;
        }

        if (index == headerCell.ColumnSpan - 1)
        {
            return false;
        }
        
        if (Columns.Count - headerCell.ColumnSpan == 1 && index >= headerCell.ColumnSpan)
        {
            return false;
        }

        return true;
    }

    internal bool RemoveColumn(int index)
    {
        // Only the index range is checked here, and an out-of-range index returns false rather
        // than throwing.
        if (index < 0 || index >= Columns.Count)
        {
            return false;
        }

        if (index == 0)
        {
            // Row 0, column 1 will take over the header anchor (see the ColumnSpan branch below),
            // so it gets the base style here.
            Cells[0][1].Style = Styles[BASE_STYLE_NAME];
        }

        DataTableColumn removingColumn = Columns[index];

        // Rows are walked from last to first. A merged cell shrinks its anchor by one column, done
        // once in the anchor's row, and a removed anchor passes its region to the cell on its
        // right with one column less.
        for (int rowIndex = Cells.Count - 1; rowIndex >= 0; rowIndex--)
        {
            List<DataTableCell> row = Cells[rowIndex];
            DataTableCell cell = row[index];
            if (cell.IsMerged)
            {
                DataTableCell mergedCell = cell.GetMergingCell();
                if (mergedCell.Row == cell.Row)
                {
                    mergedCell.ColumnSpan--;
                }
            }
            else if (cell.ColumnSpan > 1)
            {
                DataTableCell mergingCell = row[index + 1];
                mergingCell.Value = cell.Value;
                mergingCell.RowSpan = cell.RowSpan;
                mergingCell.ColumnSpan = cell.ColumnSpan - 1;
                mergingCell.IsMerged = false;
            }

            row.Remove(cell);
        }

        // The column is detached from this table and removed, and true is returned once the index
        // is in range.
        removingColumn.Table = null;
        Columns.Remove(removingColumn);
        return true;
    }

    #endregion Methods
}
