/*
 * Displays a DataTable as a grid of DataTableCellView controls under a header strip of sizing
 * panels and GridSplitters, and keeps both grids in step with the table. Assigning DataTable
 * rebuilds both grids and subscribes to the table's row and column collections. Their Add and
 * Remove notifications then patch the grids in place by shifting the attached Grid.Row and
 * Grid.Column values and the border style classes. Each data column i owns header columns 2i (a
 * sizing panel) and 2i + 1 (a 7-star splitter column), and panel size changes are written back
 * into the table's column widths and the content grid. Clicks on cell views set SelectedCell, and
 * the property-change handler then marks the matching view and raises the bubbling
 * SelectedCellChanged event.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Welletec.Calculations.Web;
using Welletec.Extensions;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Welletec.Calculations.UI
{
  /// <summary>
  /// Control for displaying data table.
  /// </summary>
  internal partial class DataTableView : UserControl
  {
    /// <summary>
    /// Routed event that occurs when the selected cell is changed.
    /// </summary>
    public static readonly RoutedEvent<SelectionChangedEventArgs> SelectedCellChangedEvent =
        RoutedEvent.Register<DataTableView, SelectionChangedEventArgs>(nameof(SelectedCellChanged), RoutingStrategies.Bubble);
    /// <summary>
    /// Direct property for the DataTable property.
    /// </summary>
    public static readonly DirectProperty<DataTableView, DataTable?> DataTableProperty =
        AvaloniaProperty.RegisterDirect<DataTableView, DataTable?>(
            nameof(DataTable),
            o => o.DataTable,
            (o, v) => o.DataTable = v);
    /// <summary>
    /// Direct property for the Mode property.
    /// </summary>
    public static readonly DirectProperty<DataTableView, DataTableViewMode> ModeProperty =
        AvaloniaProperty.RegisterDirect<DataTableView, DataTableViewMode>(
            nameof(Mode),
            o => o.Mode,
            (o, v) => o.Mode = v,
            DataTableViewMode.ReadOnly);
    /// <summary>
    /// Direct property for the SelectedCell property.
    /// </summary>
    public static readonly DirectProperty<DataTableView, Web.DataTableCell?> SelectedCellProperty =
        AvaloniaProperty.RegisterDirect<DataTableView, Web.DataTableCell?>(
            nameof(SelectedCell),
            o => o.SelectedCell);
    /// <summary>
    /// Direct property for the CellsValuesConverter property.
    /// </summary>
    public static readonly DirectProperty<DataTableView, IDataCellValueConverter?> CellsValuesConverterProperty =
        AvaloniaProperty.RegisterDirect<DataTableView, IDataCellValueConverter?>(
            nameof(CellsValuesConverter),
            o => o.CellsValuesConverter,
            (o, v) => o.CellsValuesConverter = v);
    /// <summary>
    /// Direct property for the InputsValues property.
    /// </summary>
    public static readonly DirectProperty<DataTableView, string?> InputsValuesProperty =
        AvaloniaProperty.RegisterDirect<DataTableView, string?>(
            nameof(InputsValues),
            o => o.InputsValues,
            (o, v) => o.InputsValues = v);
    /// <summary>
    /// Logger.
    /// </summary>
    private readonly ILogger _Logger = Log.ForContext<DataTableView>();
    /// <summary>
    /// The DataTable property field.
    /// </summary>
    private DataTable? _DataTable;
    /// <summary>
    /// The Mode property field.
    /// </summary>
    private DataTableViewMode _Mode;
    /// <summary>
    /// The SelectedCell property field.
    /// </summary>
    private Web.DataTableCell? _SelectedCell;
    /// <summary>
    /// The CellsValuesConverter property field.
    /// </summary>
    private IDataCellValueConverter? _CellsValuesConverter;
    /// <summary>
    /// The InputsValues property field.
    /// </summary>
    private string? _InputsValues;
    /// <summary>
    /// The currently selected cell view of the data table <see cref="SelectedCell"/>.
    /// </summary>
    private DataTableCellView? _SelectedCellView;

    /// <summary>
    /// Initializes a new instance of the <see cref="DataTableView"/> class.
    /// </summary>
    public DataTableView()
    {
      // Loads the markup that defines _RootElement, _ContentElement and _ColumnsResizers; the next
      // line and every handler use these elements, so this call must come first.
      InitializeComponent();
      // Collapses the root grid's second row to zero star height, so it takes no space while this
      // height holds.
      _RootElement.RowDefinitions[1].Height = new GridLength(0.0, GridUnitType.Star);
    }
    /// <summary>
    /// Raised when the value of the SelectedCell property changes.
    /// </summary>
    public event EventHandler<SelectionChangedEventArgs>? SelectedCellChanged
    {
      // Handlers are stored through the routed-event system, so ancestors listening for
      // SelectedCellChangedEvent also receive the bubbling event.
      add { AddHandler(SelectedCellChangedEvent, value); }
      remove { RemoveHandler(SelectedCellChangedEvent, value); }
    }
    /// <summary>
    /// Gets or sets the source of data.
    /// </summary>
    public DataTable? DataTable
    {
      get { return _DataTable; }
      // SetAndRaise reports a change only when the reference differs, so reassigning the same
      // table neither rebuilds the grids nor moves the collection subscriptions.
      set { SetAndRaise(DataTableProperty, ref _DataTable, value); }
    }
    /// <summary>
    /// Gets or sets the display mode of the DataTable.
    /// </summary>
    public DataTableViewMode Mode
    {
      get { return _Mode; }
      // A real change reaches OnModeChanged, which reshapes the column at DataTable[0,
      // 0].ColumnSpan - 1 in both grids.
      set { SetAndRaise(ModeProperty, ref _Mode, value); }
    }
    /// <summary>
    /// Gets current selected cell.
    /// </summary>
    public Web.DataTableCell? SelectedCell
    {
      get { return _SelectedCell; }
      // The selection changes only through cell clicks and the collection handlers. Each change
      // runs OnSelectedCellChanged, which may reset this to null when no view shows the cell.
      private set { SetAndRaise(SelectedCellProperty, ref _SelectedCell, value); }
    }
    /// <summary>
    /// Gets or sets converter for converting data table cell values.  
    /// Used when calculatiing when the value of cells is changed.
    /// </summary>
    public IDataCellValueConverter? CellsValuesConverter
    {
      get { return _CellsValuesConverter; }
      set { SetAndRaise(CellsValuesConverterProperty, ref _CellsValuesConverter, value); }
    }
    /// <summary>
    /// Gets or sets values of the input parameters of currently calculated data table.
    /// </summary>
    public string? InputsValues
    {
      get { return _InputsValues; }
      set { SetAndRaise(InputsValuesProperty, ref _InputsValues, value); }
    }

    /// <summary>
    /// Checks if the <paramref name="cellView"/> is valid.
    /// </summary>
    /// <param name="cellView">Checked cell.</param>
    /// <returns>
    /// Returns false if the value of the selected cell does not match the specified in the data table in the <paramref name="cellView"/> view.
    /// </returns>
    internal bool CheckDataCell(DataTableCellView cellView)
    {
      // Before any table is shown, the content is not a Grid and the check fails.
      if (_ContentElement.Content is Grid contentGrid)
      {
        // The position comes from the attached Grid properties, which the collection handlers keep
        // current as rows and columns shift.
        var cellRowIndex = cellView.GetValue(Grid.RowProperty);
        var cellColumnIndex = cellView.GetValue(Grid.ColumnProperty);
        // Every check-styled view sharing the row or the column with the checked view must pass;
        // with none found, All returns true. For example, a view at row 2, column 3 is compared
        // only against check cells in row 2 or in column 3.
        return contentGrid.Children.OfType<DataTableCellView>()
          .Where(cell =>
          {
            // Only views bound to a table cell whose style name is CHECK_NAME take part.
            if (cell.DataContext is Web.DataTableCell dataContext && dataContext.Style?.Name == DataTableCellStyle.CHECK_NAME)
            {
              return cell.GetValue(Grid.ColumnProperty) == cellColumnIndex || cell.GetValue(Grid.RowProperty) == cellRowIndex;
            }
            return false;
          }
          )
          .All(cell => cell.CheckResult);
      }
      return false;
    }
    /// <summary>
    /// Called when any property has changed.
    /// </summary>
    /// <param name="change">The property change arguments.</param>
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
      base.OnPropertyChanged(change);
      if (change.Property == DataTableProperty)
      {
        // Detaches from the old table's collections first, so later edits to a table that is no
        // longer shown cannot reach the grids.
        if (change.OldValue is DataTable oldDataTable)
        {
          oldDataTable.Columns.CollectionChanged -= OnColumnsCollectionChanged;
          oldDataTable.Rows.CollectionChanged -= OnRowsCollectionChanged;
        }
        // Rebuild also runs for null, so an empty view is left.
        Rebuild();
        if (DataTable == null)
        {
          return;
        }
        // Subscribing after Rebuild means later row and column changes patch the grids that were
        // just built.
        DataTable.Columns.CollectionChanged += OnColumnsCollectionChanged;
        DataTable.Rows.CollectionChanged += OnRowsCollectionChanged;
      }
      if (change.Property == ModeProperty)
      {
        OnModeChanged();
      }
      if (change.Property == SelectedCellProperty)
      {
        // The casts give null for a missing side, which OnSelectedCellChanged treats as no cell.
        OnSelectedCellChanged(change.OldValue as DataTableCell, change.NewValue as DataTableCell);
      }
    }
    /// <summary>
    /// Raises the SelectedCellChanged event.
    /// </summary>
    /// <param name="removedItems">The deselected cells.</param>
    /// <param name="addedItems">The selected cells.</param>
    protected virtual void RaiseSelectedCellChanged(List<Web.DataTableCell> removedItems, List<Web.DataTableCell> addedItems)
    {
      // Wraps the cell lists in the standard removed/added shape; RaiseEvent bubbles it from this
      // control.
      SelectionChangedEventArgs e = new(SelectedCellChangedEvent, removedItems, addedItems);
      RaiseEvent(e);
    }
    /// <summary>
    /// Called when the size of the cell table region has changed.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event arguments.</param>
    private void OnContentElementSizeChanged(object? sender, SizeChangedEventArgs e)
    {
      // The header strip is sized to match the content scroll viewer's viewport, so its columns
      // stay over their cells.
      if (sender is not ScrollViewer scrollView)
      {
        return;
      }
      if (scrollView.Parent is not Border contentBorder)
      {
        return;
      }
      // Adds both horizontal border thicknesses so the header spans the bordered content. For
      // example, a 600 viewport with borders of 1 and 1 gives a header width of 602.
      var contentBorderLR = contentBorder.BorderThickness.Left + contentBorder.BorderThickness.Right;
      if (_ColumnsResizers.Parent is Control resizerContainer)
      {
        resizerContainer.Width = scrollView.Viewport.Width + contentBorderLR;
      }
    }
    /// <summary>
    /// Called when the offset of the content scroll area has changed.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event arguments.</param>
    private void OnContentElementScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
      if (sender is not ScrollViewer scrollView)
      {
        return;
      }
      // A horizontal scroll only copies the content offset to the header, keeping resizer columns
      // aligned, and needs no width update.
      var delta = e.OffsetDelta;
      if (!delta.X.AlmostEquals(0))
      {
        _ColumnsResizers.Offset = scrollView.Offset;
        return;
      }

      // Other scroll changes can alter the viewport width, so the header width is recomputed as in
      // OnContentElementSizeChanged.
      if (scrollView.Parent is not Border contentBorder)
      {
        return;
      }
      var contentBorderLR = contentBorder.BorderThickness.Left + contentBorder.BorderThickness.Right;
      if (_ColumnsResizers.Parent is Control resizerContainer)
      {
        // Writes only when the width really differs, which avoids an extra layout pass.
        if (!resizerContainer.Width.AlmostEquals(scrollView.Viewport.Width + contentBorderLR))
        {
          resizerContainer.Width = scrollView.Viewport.Width + contentBorderLR;
        }
      }
    }
    /// <summary>
    /// Handles changes in the collection of table rows.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event arguments.</param>
    private void OnRowsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
      // Handles only notifications from a row collection that belongs to a table, and only while a
      // table is shown.
      var rows = sender as DataTableRowCollection;
      var table = rows?.Table;
      if (table == null || DataTable == null)
      {
        return;
      }
      // There is no content grid before the first build.
      if (_ContentElement.Content is not Grid contentElementGrid)
      {
        return;
      }
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          {
            // Only the first new item is used, so each Add notification must carry a single row;
            // that row's table index becomes its grid row.
            var newRowIndex = table.Rows.IndexOf(e.NewItems![0] as DataTableRow);
            // Auto height lets the new row size to its cells, as in Rebuild.
            contentElementGrid.RowDefinitions.Insert(newRowIndex, new RowDefinition { Height = GridLength.Auto });
            // Each existing child at or below the insert point moves down one row. For example,
            // inserting at 2 moves views in rows 2 and 3 to rows 3 and 4.
            for (int i = 0; i < contentElementGrid.Children.Count; i++)
            {
              var control = contentElementGrid.Children[i];
              var oldRowIndex = control.GetValue(Grid.RowProperty);
              if (oldRowIndex >= newRowIndex)
              {
                // When the new row goes on top, the old first row loses toprow, and a cell whose
                // span reaches the table's last column also loses lastcolumn.
                if (newRowIndex == 0 && oldRowIndex == 0)
                {
                  (control as DataTableCellView)?.FindControl<Border>("_CellBorder")?.Classes.Remove("toprow");
                  if (((control as DataTableCellView)?.DataContext is DataTableCell cell) && cell.Column.Index + cell.ColumnSpan == cell.Row.Table?.Columns.Count)
                  {
                    (control as DataTableCellView)?.FindControl<Border>("_CellBorder")?.Classes.Remove("lastcolumn");
                  }
                }
                control.SetValue(Grid.RowProperty, oldRowIndex + 1);
              }
            }
            // Adds one view per table column for the new row, taking each cell from the table by
            // row and column index.
            for (int i=0; i<DataTable.Columns.Count; i++)
            {
              contentElementGrid.Children.Add(CreateCellView(DataTable[newRowIndex, i], newRowIndex, i));
            }
          }
          break;
        case NotifyCollectionChangedAction.Remove:
          {
            // OldStartingIndex is the grid row the removed row occupied.
            var oldRowIndex = e.OldStartingIndex;
            var colIndex = -1;
            if (SelectedCell != null)
            {
              // Remembers the column to reselect: the selected cell's column, or column 0 when the
              // removed index equals Rows.Count - 1.
              colIndex = oldRowIndex == DataTable.Rows.Count - 1 ? 0 : SelectedCell.Column.Index;
            }
            // A selection in the removed row is cleared, which raises SelectedCellChanged with
            // that cell as removed.
            if ((_SelectedCellView != null) && (_SelectedCellView.GetValue(Grid.RowProperty) == oldRowIndex))
            {
              SelectedCell = null;
              _SelectedCellView = null;
            }
            // Walks backward because children are removed inside the loop; views in the removed
            // row go, and views below move up one row.
            for (int i = contentElementGrid.Children.Count - 1; i >= 0; i--)
            {
              var control = contentElementGrid.Children[i];
              var index = control.GetValue(Grid.RowProperty);
              if (index == oldRowIndex)
              {
                contentElementGrid.Children.Remove(control);
              }
              else if (index >= oldRowIndex)
              {
                // When the first row is removed, views from the old second row become the top row
                // and gain toprow, plus lastcolumn when their span reaches the last column,
                // mirroring the Add case.
                if (oldRowIndex == 0 && index == 1)
                {
                  (control as DataTableCellView)?.FindControl<Border>("_CellBorder")?.Classes.Add("toprow");
                  if (((control as DataTableCellView)?.DataContext is DataTableCell cell) && cell.Column.Index + cell.ColumnSpan == cell.Row.Table?.Columns.Count)
                  {
                    (control as DataTableCellView)?.FindControl<Border>("_CellBorder")?.Classes.Add("lastcolumn");
                  }
                }
                control.SetValue(Grid.RowProperty, index - 1);
              }
            }
            // The row definition goes after the children have moved, matching the shifted indices.
            contentElementGrid.RowDefinitions.RemoveAt(oldRowIndex);
            // If a cell was selected, the selection moves to the cell now at the removed index in
            // the remembered column, which raises SelectedCellChanged again.
            if (colIndex >= 0)
            {
              SelectedCell = DataTable[oldRowIndex, colIndex];
            }
          }
          break;
      }
    }
    /// <summary>
    /// Handles changes in the collection of table columns.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event arguments.</param>
    private void OnColumnsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
      // Same filter as for rows: only a column collection that belongs to a table, while a table
      // is shown.
      var columns = sender as DataTableColumnCollection;
      var table = columns?.Table;
      if (table == null || DataTable == null)
      {
        return;
      }
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          {
            if (_ContentElement.Content is not Grid contentElementGrid)
            {
              return;
            }
            if (_ColumnsResizers.Content is not Grid resizerGrid)
            {
              return;
            }
            // As with rows, only the first new item is placed; its table index decides where the
            // new column pair goes.
            var colIndex = table.Columns.IndexOf(e.NewItems![0] as DataTableColumn);
            // MinWidth 50 stops the new header panel from being dragged narrower than 50.
            var newColumnDefinition = new ColumnDefinition { MinWidth = 50 };
            // A column inserted at 0 takes the first-column offset of 4. The former first column,
            // now at index 1, switches to the offset of 7 used for every other column.
            if (colIndex == 0)
            {
              newColumnDefinition.Width = new GridLength(DataTable.Columns[colIndex].Width - 4, GridUnitType.Star);
              resizerGrid.ColumnDefinitions[0].Width = new GridLength(DataTable.Columns[colIndex + 1].Width - 7, GridUnitType.Star);
              contentElementGrid.ColumnDefinitions[0].Width = new GridLength(
                  DataTable.Columns[colIndex + 1].Width - 7, GridUnitType.Star);
            }
            else
            {
              newColumnDefinition.Width = new GridLength(DataTable.Columns[colIndex].Width - 7, GridUnitType.Star);
            }
            // Inserts the header pair for the new column: the sizing panel at 2i and a 7-star
            // splitter column at 2i + 1. For example, inserting at column 1 adds header columns 2
            // and 3.
            resizerGrid.ColumnDefinitions.Insert(colIndex * 2, newColumnDefinition);
            resizerGrid.ColumnDefinitions.Insert(colIndex * 2 + 1, new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
            // Header children at or past the insertion point shift right by two to make room for
            // the new pair.
            for (int i = 0; i < resizerGrid.Children.Count; i++)
            {
              var control = resizerGrid.Children[i];
              var curIndx = control.GetValue(Grid.ColumnProperty);
              if (curIndx >= colIndex * 2)
              {
                control.SetValue(Grid.ColumnProperty, curIndx + 2);
              }
            }
            // The new panel and splitter are wired like those from Rebuild. Panel resizes feed the
            // table width, and a double-tap on the splitter auto-fits the column.
            var newGridResizer = new Grid();
            newGridResizer.SetValue(Grid.ColumnProperty, colIndex * 2);
            resizerGrid.Children.Insert(colIndex * 2, newGridResizer);
            var newColumnSplitter = new GridSplitter()
            {
              Padding = new Thickness(0),
              Width = 7,
              HorizontalAlignment = HorizontalAlignment.Center,
              VerticalAlignment = VerticalAlignment.Stretch
            };
            newColumnSplitter.Classes.Add("ColumnSplitter");
            newColumnSplitter.SetValue(Grid.ColumnProperty, colIndex * 2 + 1);
            newColumnSplitter.DoubleTapped += OnSplitterDoubleTapped;
            resizerGrid.Children.Insert(colIndex * 2, newColumnSplitter);
            newGridResizer.SizeChanged += OnColumnSizeChanged;

            // The content column gets the full table width, without the header offset.
            newColumnDefinition = new ColumnDefinition()
            {
              Width = new GridLength(DataTable.Columns[colIndex].Width, GridUnitType.Star),
            };
            contentElementGrid.ColumnDefinitions.Insert(colIndex, newColumnDefinition);
            // Content children at or past the insertion point shift right by one column; an insert
            // at 0 takes firstcolumn away from the former first column.
            for (int i = 0; i < contentElementGrid.Children.Count; i++)
            {
              var control = contentElementGrid.Children[i];
              var curIndx = control.GetValue(Grid.ColumnProperty);
              if (curIndx >= colIndex)
              {
                if (colIndex == 0 && curIndx == 0)
                {
                  (control as DataTableCellView)?.FindControl<Border>("_CellBorder")?.Classes.Remove("firstcolumn");
                }
                control.SetValue(Grid.ColumnProperty, curIndx + 1);
              }
              else if (control.GetValue(Grid.RowProperty) == 0)
              {
                // Header-row cells left of the insertion update lastcolumn. A cell that ended
                // exactly where a new last column is appended loses it, and one whose span reaches
                // Columns.Count gains it.
                if (control is DataTableCellView cellView)
                {
                  if (cellView.DataContext is DataTableCell cell)
                  {
                    if (colIndex == DataTable.Columns.Count - 1 && cell.Column.Index + cell.ColumnSpan == colIndex)
                    {
                      ((control as DataTableCellView)?.FindControl<Border>("_CellBorder"))?.Classes.Remove("lastcolumn");
                    }
                    else if (cell.Column.Index + cell.ColumnSpan == cell.Row.Table?.Columns.Count)
                    {
                      ((control as DataTableCellView)?.FindControl<Border>("_CellBorder"))?.Classes.Add("lastcolumn");
                    }
                  }
                }
              }
            }
            // Adds one view per table row for the new column.
            for (int i = 0; i < DataTable.Rows.Count; i++)
            {
              contentElementGrid.Children.Add(CreateCellView(DataTable[i, colIndex], i, colIndex));
            }
          }
          break;
        case NotifyCollectionChangedAction.Remove:
          {
            // OldStartingIndex is the removed column's former index.
            var itemIndex = e.OldStartingIndex;
            var selectedRowIndex = SelectedCell != null ? SelectedCell.Row.Index : -1;
            // The reselection keeps the same index, or steps one left when the index equals
            // Columns.Count. For example, a count of 4 with a removed index of 4 reselects column
            // 3.
            var selectedColIndex = itemIndex == DataTable.Columns.Count ? itemIndex - 1 : itemIndex;
            // A selection in the removed column is cleared, which raises SelectedCellChanged.
            if ((_SelectedCellView != null) && (_SelectedCellView.GetValue(Grid.ColumnProperty) == itemIndex))
            {
              SelectedCell = null;
              _SelectedCellView = null;
            }
            if (_ContentElement.Content is not Grid contentElementGrid)
            {
              return;
            }
            if (_ColumnsResizers.Content is not Grid resizerGrid)
            {
              return;
            }
            // The higher header index is removed first, so 2i still names the panel column when it
            // is removed.
            resizerGrid.ColumnDefinitions.RemoveAt(itemIndex * 2 + 1);
            resizerGrid.ColumnDefinitions.RemoveAt(itemIndex * 2);
            // Single needs exactly one panel at 2i, and the splitter lookup exactly one splitter
            // at 2i + 1, or it throws. The panel is unhooked before it is removed.
            var resizer = resizerGrid.Children.OfType<Grid>().Single(item => item.GetValue(Grid.ColumnProperty) == itemIndex * 2);
            resizer.SizeChanged -= OnColumnSizeChanged;
            resizerGrid.Children.Remove(resizer);
            var spiltter = resizerGrid.Children.OfType<GridSplitter>().Single(item => item.GetValue(Grid.ColumnProperty) == itemIndex*2+1);
            resizerGrid.Children.Remove(spiltter);
            // Header children past the removed pair shift left by two.
            for(int i=0; i< resizerGrid.Children.Count; i++)
            {
              var control = resizerGrid.Children[i];
              var index = control.GetValue(Grid.ColumnProperty);
              if (index >=(itemIndex+1)*2)
              {
                control.SetValue(Grid.ColumnProperty, index - 2);
              }
            }

            contentElementGrid.ColumnDefinitions.RemoveAt(itemIndex);
            // Walks backward while removing: views in the removed column go, and views to its
            // right move left by one.
            for (int i = contentElementGrid.Children.Count - 1; i >= 0; i--)
            {
              var control = contentElementGrid.Children[i];
              var index = control.GetValue(Grid.ColumnProperty);
              if (index == itemIndex)
              {
                contentElementGrid.Children.Remove(control);
              }
              else if (index >= itemIndex)
              {
                // After the first column is removed, the new first column's views gain
                // firstcolumn.
                if (itemIndex == 0 && index == 1)
                {
                  (control as DataTableCellView)?.FindControl<Border>("_CellBorder")?.Classes.Add("firstcolumn");
                }
                control.SetValue(Grid.ColumnProperty, index - 1);
              }
              else if (itemIndex == DataTable.Columns.Count && control.GetValue(Grid.RowProperty) == 0)
              {
                // After the last column is removed, header-row cells whose span ended at the
                // removed index now end the table and gain lastcolumn.
                if (control is DataTableCellView cellView)
                {
                  if (cellView.DataContext is DataTableCell cell && cell.Column.Index + cell.ColumnSpan == itemIndex)
                  {
                    ((control as DataTableCellView)?.FindControl<Border>("_CellBorder"))?.Classes.Add("lastcolumn");
                  }
                }
              }
            }
            // Reselects in the remembered row and column whenever a cell had been selected, even
            // if that cell was not in the removed column.
            if (selectedRowIndex >= 0)
            {
              SelectedCell = DataTable[selectedRowIndex, selectedColIndex];
            }
          }
          break;
      }
    }

    /// <summary>
    /// Handles when the table header view is loaded.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event arguments.</param>
    private void OnTableResizerLoaded(object? sender, RoutedEventArgs e)
    {
      if (sender is not Grid resizerGrid)
      {
        return;
      }
      // Runs once because the handler detaches itself. It then hooks SizeChanged on every Panel
      // child, which means the sizing panels, since GridSplitter is not a Panel.
      resizerGrid.Loaded -= OnTableResizerLoaded;
      foreach (var control in resizerGrid.Children.OfType<Panel>())
      {
        control.SizeChanged += OnColumnSizeChanged;
      }
    }
    /// <summary>
    /// Handles when the size of a table header cell changes.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event arguments.</param>
    private void OnColumnSizeChanged(object? sender, SizeChangedEventArgs e)
    {
      if (sender is not Panel control)
      {
        return;
      }
      if (DataTable == null)
      {
        return;
      }
      if (_ContentElement.Content is not Grid contentElementGrid)
      {
        return;
      }
      // Header column 2i belongs to data column i, so halving finds it. For example, a panel at
      // header column 4 that sizes to 93 writes a width of 100 to column 2.
      var index = control.GetValue(Grid.ColumnProperty) / 2;
      // Adds back the offsets Rebuild subtracts, 4 for the first column and 7 for the others; the
      // table width is truncated to int.
      if (index == 0)
      {
        DataTable.Columns[index].Width = (int)control.Bounds.Width + 4;
        contentElementGrid.ColumnDefinitions[index].Width = new GridLength(control.Bounds.Width + 4, GridUnitType.Star);
      }
      else
      {
        DataTable.Columns[index].Width = (int)control.Bounds.Width + 7;
        contentElementGrid.ColumnDefinitions[index].Width = new GridLength(control.Bounds.Width + 7, GridUnitType.Star);
      }
    }

    /// <summary>
    /// Auto-fits a column when its splitter is double-tapped. It switches the content column to
    /// Auto, forces a synchronous layout so children take their natural size, measures one child,
    /// and then writes that width back to both grids as star sizes.
    /// </summary>
    private void OnSplitterDoubleTapped(object? sender, TappedEventArgs e)
    {
      if (sender is not GridSplitter senderGridSplitter)
      {
        return;
      }
      if (_ColumnsResizers.Content is not Grid resizerGrid)
      {
        return;
      }
      if (_ContentElement.Content is not Grid elementGrid)
      {
        return;
      }
      // A splitter at header column 2i + 1 gives i after integer division.
      var index = senderGridSplitter.GetValue(Grid.ColumnProperty) / 2;
      elementGrid.ColumnDefinitions[index].Width = new GridLength(1.0, GridUnitType.Auto);
      elementGrid.UpdateLayout();
      double width = 0.0;
      // Takes the first visible child in that column in child order; if none is found, the width
      // stays 0.
      for (int i = 0; i < elementGrid.Children.Count; i++)
      {
        var control = elementGrid.Children[i];
        if (control != null && control.IsVisible && control.GetValue(Grid.ColumnProperty) == index)
        {
          width = control.Bounds.Width;
          break;
        }
      }
      // The header offsets match Rebuild, so the panel plus its splitter cover the content column.
      // The panel's resize then updates the table width through OnColumnSizeChanged.
      if (index == 0)
      {
        resizerGrid.ColumnDefinitions[index * 2].Width = new GridLength(width - 4, GridUnitType.Star);
      }
      else
      {
        resizerGrid.ColumnDefinitions[index * 2].Width = new GridLength(width - 7, GridUnitType.Star);
      }
      elementGrid.ColumnDefinitions[index].Width = new GridLength(width, GridUnitType.Star);
    }
    /// <summary>
    /// Updates the display after changing the mode. 
    /// In the <see cref="DataTableViewMode.SelectValue"/> mode, the last column is hidden and changes in the table width are prohibited.
    /// </summary>
    private void OnModeChanged()
    {
      // DataTable[0, 0] below needs at least one row and one column.
      if (DataTable == null)
      {
        return;
      }
      if (_ContentElement.Content is Grid elementGrid)
      {
        // The affected column is the last one spanned by the top-left cell. For example, a
        // top-left cell spanning 3 columns gives index 2.
        var index = DataTable[0, 0].ColumnSpan - 1;
        var lastColumnDef = elementGrid.ColumnDefinitions[index];
        // SelectValue collapses the content column to zero width; other modes restore it to the
        // table width minus 7.
        if (Mode == DataTableViewMode.SelectValue)
        {
          lastColumnDef.Width = new GridLength(0.0, GridUnitType.Star);
        }
        else
        {
          lastColumnDef.Width = new GridLength(DataTable.Columns[index].Width - 7, GridUnitType.Star);
        }
      }
      if (_ColumnsResizers.Content is Grid resizerGrid)
      {
        var index = DataTable[0, 0].ColumnSpan - 1;
        var resizerColumnDef = resizerGrid.ColumnDefinitions[index * 2];
        var splitterColumnDef = resizerGrid.ColumnDefinitions[index * 2 + 1];
        // Hiding removes the column's panel and splitter, and Single expects exactly one of each.
        // It then zeroes both header columns, so the column can be neither seen nor dragged.
        if (Mode == DataTableViewMode.SelectValue)
        {
          var gridResizer = resizerGrid.Children.OfType<Grid>().Single(item => item.GetValue(Grid.ColumnProperty) == index * 2);
          gridResizer.SizeChanged -= OnColumnSizeChanged;
          resizerGrid.Children.Remove(gridResizer);
          var spiltter = resizerGrid.Children.OfType<GridSplitter>().Single(item => item.GetValue(Grid.ColumnProperty) == index * 2+1);
          resizerGrid.Children.Remove(spiltter);
          resizerColumnDef.MinWidth = 0.0;
          resizerColumnDef.Width = new GridLength(0.0, GridUnitType.Star);
          splitterColumnDef.Width = new GridLength(0.0, GridUnitType.Star);
        }
        else
        {
          // Showing restores the minimum of 50 and the 7-wide splitter column, and creates a fresh
          // panel and splitter wired like those from Rebuild.
          resizerColumnDef.MinWidth = 50;
          resizerColumnDef.MaxWidth = double.PositiveInfinity;
          resizerColumnDef.Width = new GridLength(DataTable.Columns[index].Width - 7, GridUnitType.Star);
          splitterColumnDef.MaxWidth = 7.0;
          splitterColumnDef.Width = new GridLength(7.0, GridUnitType.Star);
          var newGridResizer = new Grid();
          newGridResizer.SetValue(Grid.ColumnProperty, index * 2);
          resizerGrid.Children.Insert(index * 2, newGridResizer);
          var newColumnSplitter = new GridSplitter()
          {
            Padding = new Thickness(0),
            Width = 7,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Stretch
          };
          newColumnSplitter.Classes.Add("ColumnSplitter");
          newColumnSplitter.SetValue(Grid.ColumnProperty, index * 2+1);
          newColumnSplitter.DoubleTapped += OnSplitterDoubleTapped;
          resizerGrid.Children.Insert(index * 2 + 1, newColumnSplitter);
          newGridResizer.SizeChanged += OnColumnSizeChanged;
        }
      }
    }
    /// <summary>
    /// Called when the the selected data table cell view changes.
    /// </summary>
    /// <param name="oldValue">The previous selected cell.</param>
    /// <param name="newValue">The currently selected cell.</param>
    private void OnSelectedCellChanged(DataTableCell? oldValue, DataTableCell? newValue)
    {
      // Going from null to null is no change.
      if (oldValue == null && newValue == null)
      {
        return;
      }
      // The previous view is always unmarked first, even if the same cell's view is marked again
      // below.
      if (_SelectedCellView != null)
      {
        _SelectedCellView.IsSelected = false;
        _SelectedCellView = null;
      }
      if (_ContentElement.Content is Grid content)
      {
        for (int i = 0; i < content.Children.Count; i++)
        {
          // Reference equality on DataContext finds the view bound to the new cell.
          if (content.Children[i] is DataTableCellView view && view.DataContext is DataTableCell && view.DataContext == newValue)
          {
            _SelectedCellView = view;
            _SelectedCellView.IsSelected = true;
            break;
          }
        }
      }
      // A non-null cell with no view is refused. Setting null re-enters here through
      // OnPropertyChanged and raises the event with that cell as removed, and this call returns
      // without raising its own event.
      if (newValue != null && _SelectedCellView == null)
      {
        SelectedCell = null;
        return;
      }
      // Each side of the event carries at most one cell, with an empty list standing for null.
      var selected = newValue == null ? new List<DataTableCell>() : new List<DataTableCell>() { newValue };
      var unselected = oldValue == null ? new List<DataTableCell>() : new List<DataTableCell>() { oldValue };
      RaiseSelectedCellChanged(unselected, selected);
    }
    /// <summary>
    /// Builds the table header display: sets the number of rows and columns of the grid.
    /// </summary>
    private void Rebuild()
    {
      // The old grids are cleared first, so a null table leaves the view empty.
      Dismantle();
      if (DataTable == null)
      {
        return;
      }
      // The transparent background keeps the header grid hit-testable across its empty areas.
      var columnsResizerGrid = new Grid() { Background = Brushes.Transparent };
      var contentElementGrid = new Grid();
      try
      {
        // Adds one auto-height grid row per table row.
        for (int i=0; i < DataTable.Rows.Count; i++)
        {
          contentElementGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
        }
        for (int i = 0; i < DataTable.Columns.Count; i++)
        {          
          ColumnDefinition resizerColumnDef;
          // In SelectValue mode, the column at DataTable[0, 0].ColumnSpan - 1 gets zero-width
          // header and content columns. Otherwise, columns of 100 and 80 give header widths of 96,
          // 7, 73 and 7, and content widths of 100 and 80.
          if ((Mode == DataTableViewMode.SelectValue) && (i == DataTable[0, 0].ColumnSpan - 1))
          {
            columnsResizerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Star), MinWidth = 0.0 });
            columnsResizerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Star), MinWidth = 0.0 });
            resizerColumnDef = new ColumnDefinition(new GridLength(0, GridUnitType.Star));
          }
          else
          {
            resizerColumnDef = new ColumnDefinition() { MinWidth = 50 };
            if (i == 0)
            {
              resizerColumnDef.Width = new GridLength(DataTable.Columns[i].Width - 4, GridUnitType.Star); 
            }
            else
            {
              resizerColumnDef.Width = new GridLength(DataTable.Columns[i].Width - 7, GridUnitType.Star);
            }
            columnsResizerGrid.ColumnDefinitions.Add(resizerColumnDef);
            columnsResizerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
            resizerColumnDef = new ColumnDefinition();
            resizerColumnDef.Width = new GridLength(DataTable.Columns[i].Width, GridUnitType.Star);
          }
          contentElementGrid.ColumnDefinitions.Add(resizerColumnDef);
        }
        // A trailing zero-star column closes the header grid, so it has 2 × columns + 1 columns.
        columnsResizerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Star), MinWidth = 0.0 });


        // Each even header column with nonzero width gets a sizing panel, plus a splitter in the
        // next column. The trailing column and a SelectValue-hidden column have zero width and are
        // skipped.
        for (int i = 0; i < columnsResizerGrid.ColumnDefinitions.Count; i += 2)
        {
          if (!columnsResizerGrid.ColumnDefinitions[i].Width.Value.AlmostEquals(0.0))
          {
            columnsResizerGrid.Children.Add(new Grid
            {
              [Grid.ColumnProperty] = i
            });
            var columnSplitter = new GridSplitter
            {
              [Grid.ColumnProperty] = i + 1
            };
            columnSplitter.Classes.Add("ColumnSplitter");
            columnSplitter.DoubleTapped += OnSplitterDoubleTapped;
            columnsResizerGrid.Children.Add(columnSplitter);
          }
        }

        // Creates one view for every row and column index pair, taking each cell from the table
        // indexer.
        for (int i = 0; i < DataTable.Rows.Count; i++)
        {
          for (int j = 0; j < DataTable.Columns.Count; j++)
          {
            var cell = DataTable[i, j];
            contentElementGrid.Children.Add(CreateCellView(cell, i, j));
          }
        }
      }
      catch (Exception ex)
      {
        // A failure above logs the exception and replaces the cells with its message; the header
        // grid keeps whatever was built before the failure.
        _Logger.Error(ex, "Не удалось отобразить таблицу данных. Тип исключения: {ExceptionType}, Сообщение: {Message}", ex.GetType().FullName, ex.Message);
        contentElementGrid.Children.Clear();
        contentElementGrid.Children.Add(new TextBlock
        {
          Text = ex.Message,
          TextTrimming = TextTrimming.WordEllipsis,
          TextWrapping = TextWrapping.Wrap,
          VerticalAlignment = VerticalAlignment.Center,
          HorizontalAlignment = HorizontalAlignment.Center
        });
      }
      // Both grids are attached only after they are fully built.
      _ColumnsResizers.Content = columnsResizerGrid;
      _ContentElement.Content = contentElementGrid;
      // The sizing panels get their SizeChanged hooks through OnTableResizerLoaded once the header
      // grid loads.
      columnsResizerGrid.Loaded += OnTableResizerLoaded;
    }
    /// <summary>
    /// Clears the current display of the table.
    /// </summary>
    private void Dismantle()
    {
      // The selected view is dropped along with the grid, while SelectedCell keeps its value.
      _SelectedCellView = null;
      if (_ContentElement.Content is Grid contentElementGrid)
      {
        contentElementGrid.Children.Clear();
        _ContentElement.Content = null;
      }
      if (_ColumnsResizers.Content is Grid resizerGrid)
      {
        resizerGrid.Children.Clear();
        _ColumnsResizers.Content = null;
      }
      // Forces a full garbage collection on every rebuild.
      GC.Collect();
    }
    /// <summary>
    /// Creates view of the table cell.
    /// </summary>
    /// <param name="cell">The data cell.</param>
    /// <param name="rindex">The index of the first row covered by this cell.</param>
    /// <param name="cindex">The index of the first column covered by this cell.</param>
    /// <returns></returns>
    private Control CreateCellView(DataTableCell cell, int rindex, int cindex)
    {
      // The attached Grid row and column set here are what the collection handlers later read and
      // shift.
      var view = new DataTableCellView
      {
        [Grid.RowProperty] = rindex,
        [Grid.ColumnProperty] = cindex,
        DataContext = cell
      };
      // Each view reports a click through Selected, which OnCellSelected handles.
      view.Selected += OnCellSelected;
      return view;
    }
    /// <summary>
    /// Handles when the selected cell view changes.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event arguments.</param>
    private void OnCellSelected(object? sender, EventArgs e)
    {
      // Setting SelectedCell runs OnSelectedCellChanged synchronously, so _SelectedCellView is
      // already updated for the checks below; a sender that is not a cell view clears the
      // selection.
      if (sender is DataTableCellView selected)
      {
        SelectedCell = selected.DataContext as DataTableCell;
      }
      else
      {
        SelectedCell = null;
      }
      // There is no marked view when the cell was refused or the selection was cleared.
      if (_SelectedCellView == null)
      {
        return;
      }
      if (SelectedCell == null)
      {
        return;
      }
      // ReadOnly and SelectValue only select, and never start editing.
      if (Mode == DataTableViewMode.ReadOnly)
      {
        return;
      }
      if (Mode == DataTableViewMode.SelectValue)
      {
        return;
      }
      // Edit mode edits any selected cell; any other mode edits only cells whose style name is
      // DATA_NAME.
      if (Mode == DataTableViewMode.Edit || SelectedCell.Style?.Name == DataTableCellStyle.DATA_NAME)
      {
        _SelectedCellView.BeginEdit();
      }
    }
  }
}
