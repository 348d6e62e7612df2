/*
 * Edits one table record for a directory of calculation tables. Name and MeasurementsUnitId write
 * straight into the shared TableDto, and each change to the name is checked against the prohibited
 * names. SaveAsync creates the record when its Id is empty and updates it otherwise. Before an
 * update, if the unit changed and the table has content, that content is re-expressed for the new
 * unit. Unit lookups go through the UnitsDirectory singleton. Failures are logged and shown in a
 * dialog posted to the UI thread, except validation failures that carry field errors, which become
 * property errors.
 */
using System.Windows.Input;
using Welletec.Avalonia;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.UI.DataModels;
using Welletec.Calculations.Web;
using Welletec.Calculations.Web.DataModels;
using Welletec.Measurements;
using Welletec.Measurements.AUI;
using Avalonia;
using Avalonia.Threading;
using Serilog;

namespace Welletec.Calculations.UI;

/// <summary>
/// Модель представления таблицы
/// </summary>
internal class TableViewModel : StatefulViewModelBase
{
    #region Fields

    /// <summary>
    /// Объект для записи событий в лог
    /// </summary>
    private readonly ILogger _Logger;

    /// <summary>
    /// Источник данных
    /// </summary>
    private readonly TableDto _DataSource;

    /// <summary>
    /// Имена, использовать которые запрещено
    /// </summary>
    private readonly List<string> _ProhibitedNames;

    /// <summary>
    /// Контекст выполнения
    /// </summary>
    private readonly ExecutionContext _ExecutionContext;

    /// <summary>
    /// Команда "Выбрать единицу измерения"
    /// </summary>
    private readonly RelayCommand _SelectMeasurementUnitCommand;

    /// <summary>
    /// Детерминированный идентификатор единицы измерения таблицы до модификации
    /// </summary>
    private readonly string _OriginalMeasurementUnitId;

    /// <summary>
    /// Детерминированная единица измерения таблицы
    /// </summary>
    private Unit? _MeasurementUnit;

    /// <summary>
    /// Обозначение единицы измерения
    /// </summary>
    private string _MeasurementUnitDesignation;

    #endregion

    #region Constructors

    /// <summary>
    /// Создаёт объект
    /// </summary>
    /// <param name="dataSource">Источник данных</param>
    /// <param name="prohibitedNames">Имена, использовать которые запрещено</param>
    /// <param name="executionContext">Контекст выполнения</param>
    public TableViewModel(TableDto dataSource, List<string> prohibitedNames, ExecutionContext executionContext)
    {
        _DataSource = dataSource;
        _ProhibitedNames = prohibitedNames;
        _ExecutionContext = executionContext;
        _Logger = Log.ForContext<TableViewModel>();
        // Keeps the unit id from before any edit, because the MeasurementsUnitId setter overwrites
        // the DTO; SaveAsync compares against this value to detect a unit change.
        _OriginalMeasurementUnitId = dataSource.MeasurementsUnitId;

        // The unit is null when the id is empty or the directory has no natures loaded, and the
        // designation then falls back to an empty string.
        _MeasurementUnit = GetMeasurementUnit(dataSource.MeasurementsUnitId);
        _MeasurementUnitDesignation = _MeasurementUnit?.Designation ?? string.Empty;

        State = ViewModelState.Normal;

        // The unit-selection command can run only while State is Normal.
        _SelectMeasurementUnitCommand = CreateCommand(async _ => await SelectMeasurementUnit(), _ => State == ViewModelState.Normal);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Получает или задаёт имя таблицы
    /// </summary>
    public string Name
    {
        get => _DataSource.Name;
        set
        {
            // SetField returning false means the value did not change, so validation runs only on
            // a real change; old errors are cleared first so each edit replaces them.
            if (!SetField(val => _DataSource.Name = val, _DataSource.Name, value)) return;

            ClearValidationErrors(nameof(Name));
            // An empty name is reported as required; otherwise the name is compared with each
            // prohibited name, ignoring case under the invariant culture, so "Depth" clashes with
            // "DEPTH".
            if (string.IsNullOrEmpty(Name)) AddValidationError(nameof(Name), Welletec.Resources.ValueRequired);
            else if (_ProhibitedNames.Any(item => item.Equals(Name, StringComparison.InvariantCultureIgnoreCase)))
                AddValidationError(nameof(Name), Resources.TableWithSomeNameAlreadyExist);
        }
    }

    /// <summary>
    /// Получает или задаёт составной детерминированный идентификатор единицы измерения таблицы
    /// </summary>
    public string MeasurementsUnitId
    {
        get => _DataSource.MeasurementsUnitId;
        set
        {
            if (!SetField(val => _DataSource.MeasurementsUnitId = val, _DataSource.MeasurementsUnitId, value))
                return;

            // The unit is resolved again for the new id, and the designation is assigned through
            // its property so that it raises its own change notification.
            _MeasurementUnit = GetMeasurementUnit(value);
            MeasurementUnitDesignation = _MeasurementUnit?.Designation ?? string.Empty;
        }
    }

    /// <summary>
    /// Получает или задаёт обозначение единицы измерения
    /// </summary>
    public string MeasurementUnitDesignation
    {
        get => _MeasurementUnitDesignation;
        set => SetField(val => _MeasurementUnitDesignation = val, _MeasurementUnitDesignation, value);
    }

    /// <summary>
    /// Команда "Выбрать единицу измерения"
    /// </summary>
    public ICommand SelectMeasurementUnitCommand => _SelectMeasurementUnitCommand;
    #endregion

    #region Methods

    /// <summary>
    /// Returns true after a successful create or update and false after any caught exception, so
    /// callers can decide whether to close the editor.
    /// </summary>
    public async Task<bool> SaveAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            // An empty Guid marks a table that has not been stored yet; it is created as is, with
            // no content conversion.
            if (_DataSource.Id == Guid.Empty)
            {
                await _ExecutionContext.Directory.Tables.CreateAsync(_DataSource, cancellationToken);
            }
            else
            {
                // Conversion applies only to an existing table whose unit id differs from the one
                // it was loaded with and whose content is not empty.
                if(_OriginalMeasurementUnitId != _DataSource.MeasurementsUnitId &&
                    !string.IsNullOrEmpty(_DataSource.Content))
                {
                    // Parsing runs on the thread pool; when it yields null, conversion is skipped
                    // and the update sends the content unchanged.
                    var dataTable = await Task.Run(() => DataTableReaderWriter.Read(_DataSource.Content), cancellationToken);
                    if (dataTable is not null)
                    {
                        // Values are first taken out of basic form with the original unit, then
                        // put back into basic form with the newly chosen unit.
                        var originalMeasurementUnit = GetMeasurementUnit(_OriginalMeasurementUnitId);
                        dataTable.ConvertFromBasic(originalMeasurementUnit);
                        dataTable.ConvertToBasic(_MeasurementUnit);
                        // The serialized result is cast to a string; a null or empty result raises
                        // InvalidOperationException, which the general handler logs and reports.
                        var content = await Task.Run(() => DataTableReaderWriter.Write(dataTable, Welletec.Data.SerializationFormat.Bson)
                                        as string, cancellationToken);
                        if (string.IsNullOrEmpty(content))
                            throw new InvalidOperationException();
                        _DataSource.Content = content;
                    }
                }

                await _ExecutionContext.Directory.Tables.UpdateAsync(_DataSource, cancellationToken);
            }

            return true;
        }
        catch (ValidationException ex)
        {
            _Logger.Warning(ex, "Не удалось {Operation} таблицу {TableName}",
                _DataSource.Id == Guid.Empty ? "добавить" : "обновить", _DataSource.Name);

            // Each field key can carry several messages, and each one is attached to that key;
            // with no field errors the exception is shown in a dialog instead.
            if (ex.Errors is not null && ex.Errors.Count > 0)
                foreach (var error in ex.Errors)
                    error.Value.ToList().ForEach(item => AddValidationError(error.Key, item));
            else
                Dispatcher.UIThread.Post(
                    async () => await MessageDialog.ShowException(Application.Current.GetActiveWindow()!,
                    Resources.CalculationsDirectory, ex));
        }
        catch (Exception ex)
        {
            _Logger.Error(ex, "Не удалось {Operation} таблицу {TableName}",
                _DataSource.Id == Guid.Empty ? "добавить" : "обновить", _DataSource.Name);
            // The dialog is posted to the UI thread because this handler may run after awaited
            // work.
            Dispatcher.UIThread.Post(
                async () => await MessageDialog.ShowException(Application.Current.GetActiveWindow()!,
                Resources.CalculationsDirectory, ex));
        }

        return false;
    }

    /// <summary>
    /// Returns null for an empty id or when the unit directory has no natures, so callers treat "no
    /// unit" and "directory not loaded" the same way.
    /// </summary>
    private static Unit? GetMeasurementUnit(string? id)
    {
        if (string.IsNullOrEmpty(id)) return null;
        if (UnitsDirectory.Instance.Natures.Count == 0) return null;
        return UnitsDirectory.Instance.FindUnit(id);
    }

    private async Task SelectMeasurementUnit()
    {
        // With no natures loaded there is nothing to choose from, so the command does nothing.
        if (UnitsDirectory.Instance.Natures.Count == 0) return;

        var dlg = new MainWindow();
        try
        {
            // A false dialog result means the choice was cancelled and the unit is left unchanged.
            if (!await dlg.ShowDialog<bool>(Application.Current.GetActiveWindow()!)) return;

            // The new id is assigned on the UI thread, so the setter's unit lookup and designation
            // update run there.
            Dispatcher.UIThread.Post(() => MeasurementsUnitId = dlg.SelectedUnitId);
        }
        catch (Exception ex)
        {
            // Logged with the table id; for a table not yet stored this is the empty Guid.
            _Logger.Error(ex, "Не удалось выбрать единицу измерения для таблицы {TableId}", _DataSource.Id);
            Dispatcher.UIThread.Post(
                async () => await MessageDialog.ShowException(Application.Current.GetActiveWindow()!,
                Resources.CalculationsDirectory, ex));
        }
    }
    #endregion
}
