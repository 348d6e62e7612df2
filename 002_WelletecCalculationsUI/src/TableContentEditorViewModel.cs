/*
 * Backs the table content editor: it parses a table's serialized content into a DataTable shown in
 * the view. It applies row, column and merge edits around the currently selected cell. It writes
 * the result back through the execution context's table directory. InitializeAsync has to run
 * first, because CanChangeTable reports every edit as unavailable until DataTable is set and State
 * is Normal. Every edit command goes through the same pair of methods, CanChangeTable for
 * availability and ChangeTable for execution, keyed by a TableChangeType value. Values stay in the
 * table's own measurement unit while editing and are converted back to basic units only in a copy
 * made by SaveAsync.
 */
using Welletec.Avalonia;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.Web;
using Welletec.Calculations.Web.DataModels;
using Welletec.Data;
using Welletec.Measurements;
using Avalonia;
using Avalonia.Threading;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Welletec.Calculations.UI;

/// <summary>
/// Модель представления редактора содержимого табличной функции.
/// </summary>
internal class TableContentEditorViewModel : StatefulViewModelBase
{
    private readonly ExecutionContext _ExecutionContext;
    /// <summary>
    /// Table record being edited; InitializeAsync reads its Content and MeasurementsUnitId, and
    /// SaveAsync overwrites its Content before sending it to the directory.
    /// </summary>
    private readonly TableDto _DataSource;
    private readonly ILogger _Logger;
    private readonly RelayCommand _InsertTopRowCommand;
    private readonly RelayCommand _InsertDownRowCommand;
    private readonly RelayCommand _InsertLeftColumnCommand;
    private readonly RelayCommand _InsertRightColumnCommand;
    private readonly RelayCommand _RemoveCurrentRowCommand;
    private readonly RelayCommand _RemoveCurrentColumnCommand;
    private readonly RelayCommand _MergeWithLeftCommand;
    private readonly RelayCommand _MergeWithTopCommand;
    private readonly RelayCommand _MergeWithRightCommand;
    private readonly RelayCommand _MergeWithBottomCommand;
    private readonly RelayCommand _UnMergeCommand;
    /// <summary>
    /// Table shown in the editor, held in display units; it is null until loading finishes or when
    /// the stored content is empty, and while it is null every edit command is disabled.
    /// </summary>
    private DataTable? _DataTable;
    /// <summary>
    /// Cell that all edit commands act on; ChangeTable sets it to null during an edit and then to
    /// the cell chosen to stay selected.
    /// </summary>
    private DataTableCell? _SelectedCell;

    /// <summary>
    /// Инициализирует экземпляр класса <see cref="TableContentEditorViewModel"/>.
    /// </summary>
    /// <param name="dataSource">Источник данных, представляющий таблицу.</param>
    /// <param name="executionContext">Контекст выполнения.</param>
    public TableContentEditorViewModel(TableDto dataSource, ExecutionContext executionContext)
    {
        // Only the data source is null-checked; the execution context is used only when saving.
        _DataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
        _ExecutionContext = executionContext;
        _Logger = Log.ForContext<TableContentEditorViewModel>();
        // Each command ignores its parameter and passes one fixed TableChangeType to both
        // ChangeTable and CanChangeTable, so a new edit needs a new enum member plus a case in
        // both switches.
        _InsertTopRowCommand = CreateCommand(
            async param => await ChangeTable(TableChangeType.InsertTopRow),
            param => CanChangeTable(TableChangeType.InsertTopRow));
        _InsertDownRowCommand = CreateCommand(
            async param => await ChangeTable(TableChangeType.InsertDownRow),
            param => CanChangeTable(TableChangeType.InsertDownRow));
        _InsertLeftColumnCommand = CreateCommand(
            async param => await ChangeTable(TableChangeType.InsertLeftColumn),
            param => CanChangeTable(TableChangeType.InsertLeftColumn));
        _InsertRightColumnCommand = CreateCommand(
            async param => await ChangeTable(TableChangeType.InsertRightColumn),
            param => CanChangeTable(TableChangeType.InsertRightColumn));
        _RemoveCurrentRowCommand = CreateCommand(
            async param => await ChangeTable(TableChangeType.RemoveCurrentRow),
            param => CanChangeTable(TableChangeType.RemoveCurrentRow));
        _RemoveCurrentColumnCommand = CreateCommand(
            async param => await ChangeTable(TableChangeType.RemoveCurrentColumn),
            param => CanChangeTable(TableChangeType.RemoveCurrentColumn));
        _MergeWithLeftCommand = CreateCommand(
            async param => await ChangeTable(TableChangeType.MergeWithLeft),
            param => CanChangeTable(TableChangeType.MergeWithLeft));
        _MergeWithTopCommand = CreateCommand(
            async param => await ChangeTable(TableChangeType.MergeWithTop),
            param => CanChangeTable(TableChangeType.MergeWithTop));
        _MergeWithRightCommand = CreateCommand(
            async param => await ChangeTable(TableChangeType.MergeWithRight),
            param => CanChangeTable(TableChangeType.MergeWithRight));
        _MergeWithBottomCommand = CreateCommand(
            async param => await ChangeTable(TableChangeType.MergeWithBottom),
            param => CanChangeTable(TableChangeType.MergeWithBottom));
        _UnMergeCommand = CreateCommand(
            async param => await ChangeTable(TableChangeType.UnMerge),
            param => CanChangeTable(TableChangeType.UnMerge));
    }

    /// <summary>
    /// Получает таблицу в редакторе.
    /// </summary>
    public DataTable? DataTable
    {
        get { return _DataTable; }
        private set
        {
            // Routed through SetFieldAndUpdateCommands because every CanChangeTable result depends
            // on this field.
            SetFieldAndUpdateCommands(ref _DataTable, value);
        }
    }

    /// <summary>
    /// Получает выбранную в редакторе ячейку.
    /// </summary>
    public DataTableCell? SelectedCell
    {
        get { return _SelectedCell; }
        set
        {
            // Set both by the view and by ChangeTable; routed through SetFieldAndUpdateCommands
            // because each command's availability depends on the selection.
            SetFieldAndUpdateCommands(ref _SelectedCell, value);
        }
    }

    /// <summary>
    /// Получает команду "Добавление строки вверх".
    /// </summary>
    public ICommand InsertTopRowCommand
    {
        get { return _InsertTopRowCommand; }

    }

    /// <summary>
    /// Получает команду "Добавление строки вниз".
    /// </summary>
    public ICommand InsertDownRowCommand
    {
        get { return _InsertDownRowCommand; }

    }

    /// <summary>
    /// Получает команду "Добавление столбца влево".
    /// </summary>
    public ICommand InsertLeftColumnCommand
    {
        get { return _InsertLeftColumnCommand; }

    }

    /// <summary>
    /// Получает команду "Добавление столбца вправо".
    /// </summary>
    public ICommand InsertRightColumnCommand
    {
        get { return _InsertRightColumnCommand; }
    }

    /// <summary>
    /// Получает команду "Удаление текущей строки".
    /// </summary>
    public ICommand RemoveCurrentRowCommand
    {
        get { return _RemoveCurrentRowCommand; }
    }

    /// <summary>
    /// Получает команду "Удаление текущего столбца".
    /// </summary>
    public ICommand RemoveCurrentColumnCommand
    {
        get { return _RemoveCurrentColumnCommand; }
    }

    /// <summary>
    /// Получает команду "Объединение с левой ячейкой".
    /// </summary>
    public ICommand MergeWithLeftCommand
    {
        get { return _MergeWithLeftCommand; }
    }

    /// <summary>
    /// Получает команду "Объединение с верхней ячейкой".
    /// </summary>
    public ICommand MergeWithTopCommand
    {
        get { return _MergeWithTopCommand; }
    }

    /// <summary>
    /// Получает команду "Объединение с правой ячейкой".
    /// </summary>
    public ICommand MergeWithRightCommand
    {
        get { return _MergeWithRightCommand; }
    }

    /// <summary>
    /// Получает команду "Объединение с нижней ячейкой".
    /// </summary>
    public ICommand MergeWithBottomCommand
    {
        get { return _MergeWithBottomCommand; }
    }

    /// <summary>
    /// Получает команду "Разъединение ячеек".
    /// </summary>
    public ICommand UnMergeCommand
    {
        get { return _UnMergeCommand; }
    }

    /// <summary>
    /// Загружает содержимое таблицы в редактор.
    /// </summary>
    /// <param name="cancellationToken">Токен отмены.</param>
    public async Task InitializeAsync(CancellationToken cancellationToken)
    {
        State = ViewModelState.Initializing;
        try
        {
            if (string.IsNullOrEmpty(_DataSource.Content))
            {
                // Posted to the UI thread like the non-empty branch, so DataTable is only ever
                // assigned there.
                Dispatcher.UIThread.Post(() => DataTable = null);
            }
            else
            {
                // Parsing runs on the thread pool; the token only keeps the work from starting if
                // it is already cancelled and does not interrupt Read once it runs.
                DataTable? dataTable = await Task.Run(() => DataTableReaderWriter.Read(_DataSource.Content), cancellationToken);
                if (dataTable != null)
                {
                    // Stored values are in basic units; ConvertFromBasic turns them into the
                    // table's own unit, with a null unit when the id is empty or the units
                    // directory has no natures.
                    Unit? unit = GetMeasurementUnit(_DataSource.MeasurementsUnitId);
                    dataTable.ConvertFromBasic(unit);
                }
                Dispatcher.UIThread.Post(() => DataTable = dataTable);
            }
            State = ViewModelState.Normal;
        }
        catch (Exception)
        {
            // Failures leave the editor in the Error state and are rethrown to the caller; edit
            // commands stay disabled because State is not Normal.
            State = ViewModelState.Error;
            throw;
        }
    }

    /// <summary>
    /// Сохраняет содержимое таблицы.
    /// </summary>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Признак успешного сохранения.</returns>
    public async Task<bool> SaveAsync(CancellationToken cancellationToken = default)
    {
        if (_DataTable == null)
        {
            return false;
        }
        // Conversion to basic units is done on a new DataTable built from the editor table's DTO,
        // not on the displayed instance, so the values on screen stay in display units. These
        // steps sit outside the try block, so their exceptions reach the caller instead of
        // producing false.
        DataTable dataTable = new(_DataTable.ToDto());
        Unit? unit = GetMeasurementUnit(_DataSource.MeasurementsUnitId);
        dataTable.ConvertToBasic(unit);
        try
        {
            // Write's result is cast with as; a non-string or empty result becomes an
            // InvalidOperationException, which the general catch below logs and shows before
            // returning false.
            string? serializedTableContent = await Task.Run(() => DataTableReaderWriter.Write(dataTable, SerializationFormat.XmlCompact), cancellationToken) as string;
            if (string.IsNullOrEmpty(serializedTableContent))
            {
                throw new InvalidOperationException();
            }
            // Content is assigned before the update call, so the data source keeps the new content
            // even if UpdateAsync throws.
            _DataSource.Content = serializedTableContent;
            await _ExecutionContext.Directory.Tables.UpdateAsync(_DataSource, cancellationToken);
            return true;
        }
        catch (ValidationException validationException)
        {
            _Logger.Warning(validationException, "Не удалось обновить содержимое таблицы {TableName}", _DataSource.Name);
            // Field-level errors are added once per key and message, so a key with two messages
            // adds two validation errors; only a ValidationException without errors opens a
            // dialog.
            if (validationException.Errors is not null && validationException.Errors.Count > 0)
            {
                foreach (KeyValuePair<string, string[]> error in validationException.Errors)
                {
                    error.Value.ToList().ForEach(item => AddValidationError(error.Key, item));
                }
            }
            else
            {
                // Posted to the UI thread and not awaited, so false is returned before the dialog
                // closes.
                Dispatcher.UIThread.Post(async () => await MessageDialog.ShowException(Application.Current!.GetActiveWindow(), Resources.CalculationsDirectory, validationException));
            }
            return false;
        }
        catch (Exception exception)
        {
            _Logger.Error(exception, "Не удалось обновить содержимое таблицы {TableName}", _DataSource.Name);
            Dispatcher.UIThread.Post(async () => await MessageDialog.ShowException(Application.Current!.GetActiveWindow(), Resources.CalculationsDirectory, exception));
            return false;
        }
    }

    /// <summary>
    /// Returns null when the id is null or empty or when the units directory has no natures;
    /// otherwise returns FindUnit's result for the id.
    /// </summary>
    private static Unit? GetMeasurementUnit(string? id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }

        UnitsDirectory unitsDirectory = UnitsDirectory.Instance;
        if (unitsDirectory.Natures.Count == 0)
        {
            return null;
        }

        return unitsDirectory.FindUnit(id);
    }

    private bool CanChangeTable(TableChangeType changeType)
    {
        // Every edit needs a loaded table and the Normal state, and each case below also needs a
        // selected cell.
        if (State != ViewModelState.Normal || _DataTable == null)
        {
            return false;
        }

        switch (changeType)
        {
            case TableChangeType.InsertTopRow:
                // Inserting above uses the selected row's position and inserting below uses the
                // next one; with the cell in row 2, InsertTopRow checks position 2 and
                // InsertDownRow checks position 3. Columns follow the same rule for left and
                // right.
                return _SelectedCell != null && _DataTable.Rows.CanInsert(_DataTable.Rows.IndexOf(_SelectedCell.Row));
            case TableChangeType.InsertDownRow:
                return _SelectedCell != null && _DataTable.Rows.CanInsert(_DataTable.Rows.IndexOf(_SelectedCell.Row) + 1);
            case TableChangeType.InsertLeftColumn:
                return _SelectedCell != null && _DataTable.Columns.CanInsert(_DataTable.Columns.IndexOf(_SelectedCell.Column));
            case TableChangeType.InsertRightColumn:
                return _SelectedCell != null && _DataTable.Columns.CanInsert(_DataTable.Columns.IndexOf(_SelectedCell.Column) + 1);
            case TableChangeType.RemoveCurrentColumn:
                // Removal checks use the row and column Index properties, while insert checks look
                // positions up with IndexOf.
                return _SelectedCell != null && _DataTable.Columns.CanRemove(_SelectedCell.Column.Index);
            case TableChangeType.RemoveCurrentRow:
                return _SelectedCell != null && _DataTable.Rows.CanRemove(_SelectedCell.Row.Index);
            case TableChangeType.MergeWithLeft:
                // Whether a merge or unmerge is possible is decided by the selected cell itself
                // for the given edge.
                return _SelectedCell != null && _SelectedCell.CanMergeWith(Edge.Left);
            case TableChangeType.MergeWithTop:
                return _SelectedCell != null && _SelectedCell.CanMergeWith(Edge.Top);
            case TableChangeType.MergeWithRight:
                return _SelectedCell != null && _SelectedCell.CanMergeWith(Edge.Right);
            case TableChangeType.MergeWithBottom:
                return _SelectedCell != null && _SelectedCell.CanMergeWith(Edge.Bottom);
            case TableChangeType.UnMerge:
                return _SelectedCell != null && _SelectedCell.CanUnMerge();
            default:
                return false;
        }
    }

    private async Task ChangeTable(TableChangeType changeType)
    {
        if (_DataTable == null || SelectedCell == null)
        {
            return;
        }
        // Keeps the cell that was acted on. newSelectedCell starts equal to it, and that is the
        // selection kept after inserts, right and bottom merges, and unmerge.
        DataTableCell oldSelectedCell = SelectedCell;
        DataTableCell? newSelectedCell = SelectedCell;
        // The selection is cleared before the table changes and set again at the end; if an edit
        // throws, it stays null.
        SelectedCell = null;
        try
        {
            switch (changeType)
            {
                case TableChangeType.InsertTopRow:
                    _DataTable.Rows.Insert(_DataTable.Rows.IndexOf(oldSelectedCell.Row));
                    break;
                case TableChangeType.InsertDownRow:
                    _DataTable.Rows.Insert(_DataTable.Rows.IndexOf(oldSelectedCell.Row) + 1);
                    break;
                case TableChangeType.InsertLeftColumn:
                    _DataTable.Columns.Insert(_DataTable.Columns.IndexOf(oldSelectedCell.Column));
                    break;
                case TableChangeType.InsertRightColumn:
                    _DataTable.Columns.Insert(_DataTable.Columns.IndexOf(oldSelectedCell.Column) + 1);
                    break;
                case TableChangeType.RemoveCurrentColumn:
                    // The replacement selection is read before the column is removed, since
                    // indices shift afterwards. In a 4-column table, removing column 3 (the last)
                    // selects column 2. Removing column 1 selects column 2, which becomes column 1
                    // after the removal.
                    newSelectedCell = oldSelectedCell.Column.Index == _DataTable.Columns.Count - 1 ?
                        _DataTable[oldSelectedCell.Row.Index, oldSelectedCell.Column.Index - 1] :
                        _DataTable[oldSelectedCell.Row.Index, oldSelectedCell.Column.Index + 1];
                    _DataTable.Columns.Remove(oldSelectedCell.Column.Index);
                    break;
                case TableChangeType.RemoveCurrentRow:
                    newSelectedCell = oldSelectedCell.Row.Index == _DataTable.Rows.Count - 2 ?
                        _DataTable[oldSelectedCell.Row.Index + 1, 0] :
                        _DataTable[oldSelectedCell.Row.Index + 1, oldSelectedCell.Column.Index];
                    _DataTable.Rows.Remove(oldSelectedCell.Row.Index);
                    break;
                case TableChangeType.MergeWithLeft:
                    // For left and top merges, the neighbouring cell is read before merging and
                    // becomes the new selection.
                    newSelectedCell = _DataTable[oldSelectedCell.Row.Index, oldSelectedCell.Column.Index - 1];
                    oldSelectedCell.MergeWith(Edge.Left);
                    break;
                case TableChangeType.MergeWithTop:
                    newSelectedCell = _DataTable[oldSelectedCell.Row.Index - 1, oldSelectedCell.Column.Index];
                    oldSelectedCell.MergeWith(Edge.Top);
                    break;
                case TableChangeType.MergeWithRight:
                    oldSelectedCell.MergeWith(Edge.Right);
                    break;
                case TableChangeType.MergeWithBottom:
                    oldSelectedCell.MergeWith(Edge.Bottom);
                    break;
                case TableChangeType.UnMerge:
                    oldSelectedCell.UnMerge();
                    break;
            }
            SelectedCell = newSelectedCell;
        }
        catch (Exception exception)
        {
            // Logs once with the change type, then chooses the user message and a more specific
            // log entry for each change type.
            _Logger.Error(exception, "Не удалось изменить таблицу {TableId} ({ChangeType})", _DataSource.Id, changeType);
            // Stays empty for any change type without a case below, and that empty message is
            // still passed to the dialog.
            string message = string.Empty;
            switch (changeType)
            {
                case TableChangeType.InsertTopRow:
                case TableChangeType.InsertDownRow:
                    message = Resources.FailedToInsertTableRow;
                    _Logger.Error(exception, "Не удалось добавить строку в таблицу {TableId} ({TableName}, ChangeType: {ChangeType})", _DataSource.Id, _DataSource.Name, changeType);
                    break;
                case TableChangeType.InsertLeftColumn:
                case TableChangeType.InsertRightColumn:
                    message = Resources.FailedToInsertTableColumn;
                    _Logger.Error(exception, "Не удалось добавить столбец в таблицу {TableId} ({TableName}, ChangeType: {ChangeType})", _DataSource.Id, _DataSource.Name, changeType);
                    break;
                case TableChangeType.RemoveCurrentColumn:
                    message = Resources.FailedToAddTableColumn;
                    _Logger.Error(exception, "Не удалось удалить столбец из таблицы {TableId} ({TableName}, ChangeType: {ChangeType})", _DataSource.Id, _DataSource.Name, changeType);
                    break;
                case TableChangeType.RemoveCurrentRow:
                    message = Resources.FailedToAddTableRow;
                    _Logger.Error(exception, "Не удалось удалить строку из таблицы {TableId} ({TableName}, ChangeType: {ChangeType})", _DataSource.Id, _DataSource.Name, changeType);
                    break;
                case TableChangeType.MergeWithLeft:
                case TableChangeType.MergeWithTop:
                case TableChangeType.MergeWithRight:
                case TableChangeType.MergeWithBottom:
                    message = Resources.FailedToMergeTableCells;
                    _Logger.Error(exception, "Не удалось объединить ячейки таблицы {TableId} ({TableName}, ChangeType: {ChangeType})", _DataSource.Id, _DataSource.Name, changeType);
                    break;
                case TableChangeType.UnMerge:
                    message = Resources.FailedToMergeTableCells;
                    _Logger.Error(exception, "Не удалось разъединить ячейки таблицы {TableId} ({TableName}, ChangeType: {ChangeType})", _DataSource.Id, _DataSource.Name, changeType);
                    break;
                default:
                    _Logger.Error(exception, "Не удалось изменить таблицу {TableId} ({TableName}, ChangeType: {ChangeType})", _DataSource.Id, _DataSource.Name, changeType);
                    break;
            }
            // Awaited here, so the command does not complete until the user closes the error
            // dialog.
            await MessageDialog.ShowException(Application.Current!.GetActiveWindow(), Resources.CalculationsEditor, message, exception);
        }
    }

    /// <summary>
    /// One member per edit command; the values select branches in CanChangeTable, ChangeTable and
    /// the error handling.
    /// </summary>
    private enum TableChangeType
    {
        InsertTopRow,
        InsertDownRow,
        InsertLeftColumn,
        InsertRightColumn,
        RemoveCurrentRow,
        RemoveCurrentColumn,
        MergeWithLeft,
        MergeWithTop,
        MergeWithRight,
        MergeWithBottom,
        UnMerge
    }
}
