/*
 * Shows a read-only view of a table's content and opens the editor dialog for it. InitializeAsync
 * reloads the record by id from the execution context's table directory and parses its content off
 * the UI thread. It converts values to the table's unit before posting the DataTable to the UI
 * thread. The edit command, bound to F3, passes a clone of the record to EditTableContentDialog.
 * It calls InitializeAsync again only when the dialog returns true, so the display comes from a
 * fresh load rather than from the dialog.
 */
using Welletec.Avalonia;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.Web;
using Welletec.Calculations.Web.DataModels;
using Welletec.Measurements;
using Avalonia;
using Avalonia.Input;
using Avalonia.Threading;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Welletec.Calculations.UI;

/// <summary>
/// Модель представления содержимого табличной функции.
/// </summary>
internal class TableContentViewModel : StatefulViewModelBase
{
    private readonly ExecutionContext _Context;
    /// <summary>
    /// May be null; then InitializeAsync does nothing, Name is null and the edit command is
    /// disabled.
    /// </summary>
    private readonly TableDto? _DataSource;
    private readonly ILogger _Logger;
    private readonly RelayCommand _EditTableContentCommand;
    private DataTable? _DataTable;

    /// <summary>
    /// Инициализирует экземпляр класса <see cref="TableContentViewModel"/>.
    /// </summary>
    /// <param name="dataSource">Источник табличных данных.</param>
    /// <param name="context">Контекст выполнения.</param>
    public TableContentViewModel(TableDto? dataSource, ExecutionContext context)
    {
        _DataSource = dataSource;
        _Context = context;
        _Logger = Log.ForContext<TableContentViewModel>();
        // Enabled only in the Normal state with a data source, so it is off while loading and
        // after a failed load.
        _EditTableContentCommand = CreateCommand(
            async param => await EditTableContent(),
            param => State == ViewModelState.Normal && _DataSource != null);

        _EditTableContentCommand.GestureKey = Key.F3;
    }

    /// <summary>
    /// Получает имя табличной функции.
    /// </summary>
    public string? Name
    {
        get { return _DataSource?.Name; }
    }

    /// <summary>
    /// Получает таблицу.
    /// </summary>
    public DataTable? DataTable
    {
        get { return _DataTable; }
        private set
        {
            SetFieldAndUpdateCommands(ref _DataTable, value);
        }
    }

    /// <summary>
    /// Получает команду редактирования содержимого таблицы.
    /// </summary>
    public ICommand EditTableContentCommand
    {
        get { return _EditTableContentCommand; }
    }

    /// <summary>
    /// Загружает актуальное содержимое таблицы.
    /// </summary>
    /// <param name="cancellationToken">Токен отмены.</param>
    public async Task InitializeAsync(CancellationToken cancellationToken)
    {
        if (_DataSource == null)
        {
            return;
        }
        State = ViewModelState.Initializing;
        try
        {
            // The fresh copy replaces only Content; a missing record gives an empty string, which
            // shows no table.
            TableDto? freshCopy = await _Context.Directory.Tables.GetByIdAsync(_DataSource.Id, cancellationToken);
            _DataSource.Content = freshCopy?.Content ?? string.Empty;

            if (string.IsNullOrEmpty(_DataSource.Content))
            {
                Dispatcher.UIThread.Post(() => DataTable = null);
            }
            else
            {
                DataTable? dataTable = await Task.Run(() => DataTableReaderWriter.Read(_DataSource.Content), cancellationToken);
                Unit? unit = GetMeasurementUnit(_DataSource.MeasurementsUnitId);
                // A null result from Read makes this call throw, which the catch below turns into
                // the Error state.
                dataTable!.ConvertFromBasic(unit);
                Dispatcher.UIThread.Post(() => DataTable = dataTable);
            }
            State = ViewModelState.Normal;
        }
        catch (Exception exception)
        {
            // Unlike the editor's InitializeAsync, errors here are logged and not rethrown.
            State = ViewModelState.Error;
            _Logger.Error(exception, "Не удалось инициализировать содержимое таблицы {TableName}", _DataSource.Name);
        }
    }

    private async Task EditTableContent()
    {
        if (_DataSource == null)
        {
            return;
        }

        // The dialog works on a clone, so edits are not applied to this data source directly; only
        // a true result triggers a reload.
        if (!await new EditTableContentDialog(_DataSource.Clone()).ShowDialog<bool>(Application.Current!.GetActiveWindow()))
        {
            return;
        }

        try
        {
            await InitializeAsync(CancellationToken.None);
        }
        catch (Exception exception)
        {
            _Logger.Error(exception, "Не удалось повторно загрузить содержимое таблицы {TableId} после редактирования", _DataSource.Id);
            await MessageDialog.ShowException(Application.Current!.GetActiveWindow(), Resources.CalculationsEditor, exception);
        }
    }

    /// <summary>
    /// Same lookup as in the editor: null for an empty id or when the units directory has no
    /// natures, otherwise FindUnit's result.
    /// </summary>
    internal static Unit? GetMeasurementUnit(string? id)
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
}
