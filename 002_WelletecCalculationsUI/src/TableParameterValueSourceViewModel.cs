/*
 * Lets a parameter take its value from a table: the user picks a table from the owner's shared
 * table list, enters comma-separated input parameter names and picks a default cell through a
 * dialog. Every edit is written straight into the underlying TableValueSourceDto, so that object
 * always holds the current selection. InitializeAsync loads the tables if the shared list is empty
 * and restores the saved table and cell from the DTO. The stored cell value is converted with the
 * table's measurement unit before display.
 */
namespace Welletec.Calculations.UI;

using Welletec.Avalonia;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.Web;
using Welletec.Calculations.Web.DataModels;
using Welletec.Collections;
using Welletec.Measurements;
using global::Avalonia;
using global::Avalonia.Threading;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

/// <summary>
/// ViewModel для таблицы-источника значения параметра
/// </summary>
internal class TableParameterValueSourceViewModel : ParameterValueSourceViewModel
{
    /// <summary>
    /// Enabled only in the Normal state while a table is selected, so the cell dialog always has a
    /// table to show.
    /// </summary>
    private readonly RelayCommand _SelectDefaultCellCommand;

    private TableListItemViewModel? _SelectedTable;

    private string? _IncomingParameters;

    private string _DefaultCellValue;


    /// <summary>
    /// Инициализирует экземпляр класса <see cref="TableParameterValueSourceViewModel"/>
    /// </summary>
    /// <param name="dataSource">Источник значения параметра</param>
    /// <param name="owner">Владелец</param>
    /// <param name="executionContext">Контекст выполнения расчетов</param>
    public TableParameterValueSourceViewModel(TableValueSourceDto dataSource, ParameterViewModel owner, ExecutionContext executionContext)
        : base(dataSource, owner, executionContext)
    {
        // The selection starts empty and is restored later by InitializeAsync, once the table list
        // is available.
        _SelectedTable = null;
        _DefaultCellValue = string.Empty;
        // Rebuilds the comma-separated text from the stored list, so a DTO with parameters "a" and
        // "b" shows as "a,b"; the setter splits it back on commas.
        _IncomingParameters = dataSource.InputParameters.Count > 0 ? string.Join(',', dataSource.InputParameters) : string.Empty;
        _SelectDefaultCellCommand = CreateCommand(async param => await SelectDefaultCell(), param => State == ViewModelState.Normal && CanSelectDefaultCell());
    }

    /// <summary>
    /// Таблицы
    /// </summary>
    public SortedObservableCollection<TableListItemViewModel> Tables => Owner.Tables;

    /// <summary>
    /// Выбранная таблица
    /// </summary>
    public TableListItemViewModel? SelectedTable
    {
        get => _SelectedTable;
        set
        {
            // Stops when the value did not change, so choosing the same table again keeps the
            // selected cell.
            if (!SetFieldAndUpdateCommands(ref _SelectedTable, value)) return;

            ClearValidationErrors(nameof(SelectedTable));

            // A missing table is reported as a validation error on this property, not thrown.
            if (SelectedTable is null)
                AddValidationError(nameof(SelectedTable), Welletec.Resources.ValueRequired);

            ((TableValueSourceDto)DataSource).TableId = value?.Id ?? Guid.Empty;
            ((TableValueSourceDto)DataSource).CellId = null;
            // A new table makes the old cell id meaningless, so the DTO's CellId and the shown
            // value are both cleared.
            DefaultCellValue = string.Empty;
        }
    }

    /// <summary>
    /// Входящие параметры
    /// </summary>
    public string? IncomingParameters
    {
        get => _IncomingParameters;
        set
        {
            // The DTO list is cleared and refilled from the text each time; an empty or blank text
            // leaves it empty, and parts are kept exactly as split, including any spaces.
            if (!SetFieldAndUpdateCommands(ref _IncomingParameters, value)) return;

            ((TableValueSourceDto)DataSource).InputParameters.Clear();
            if (!string.IsNullOrWhiteSpace(_IncomingParameters))
                ((TableValueSourceDto)DataSource).InputParameters.AddRange(_IncomingParameters.Split(','));
        }
    }

    /// <summary>
    /// Значение ячейки по умолчанию в единицах измерения таблицы
    /// </summary>
    public string DefaultCellValue
    {
        get => _DefaultCellValue;
        set => SetFieldAndUpdateCommands(ref _DefaultCellValue, value);
    }

    /// <summary>
    /// Выбрать ячейку таблицы, в которой будет задано значение параметра по-умолчанию
    /// </summary>
    public ICommand SelectDefaultCellCommand => _SelectDefaultCellCommand;


    /// <inheritdoc/>
    public override async Task InitializeAsync(CancellationToken cancellationToken)
    {
        // Tables is the owner's collection, so if another view model already filled it, loading
        // again would add duplicates.
        if (Tables.Count > 0)
        {
            State = ViewModelState.Normal;
            return;
        }

        State = ViewModelState.Initializing;
        try
        {
            // A failure here puts the view model into the Error state and rethrows to the caller.
            var tables = await ExecutionContext.Directory.Tables.GetAllAsync(new(), cancellationToken);
            foreach (var table in tables)
                Tables.Add(new TableListItemViewModel(table, ExecutionContext));

            if (DataSource is TableValueSourceDto tableValueSource && tableValueSource.TableId != Guid.Empty && Tables.Count > 0)
            {
                // The field is set directly because the setter would reset CellId and
                // DefaultCellValue, which this block is restoring.
                _SelectedTable = Tables.FirstOrDefault(item => item.Id == tableValueSource.TableId);

                if (_SelectedTable is not null)
                {
                    // Change notifications are posted to the UI thread because this code may
                    // resume after the await on another thread.
                    Dispatcher.UIThread.Post(() => OnPropertyChanged(nameof(SelectedTable)));

                    // Both null and Guid.Empty mean no default cell was chosen, and nothing is
                    // looked up.
                    if (tableValueSource.CellId is not null && tableValueSource.CellId != Guid.Empty)
                    {
                        var tableContent = SelectedTable is null ? string.Empty : SelectedTable.ToTable().Content;
                        _DefaultCellValue = ConvertValueForDisplay(GetCellValue(tableContent, tableValueSource.CellId), SelectedTable?.MeasurementsUnitId);
                        Dispatcher.UIThread.Post(() => OnPropertyChanged(nameof(DefaultCellValue)));
                    }
                }
            }

            State = ViewModelState.Normal;
        }
        catch (Exception)
        {
            State = ViewModelState.Error;
            throw;
        }
    }

    /// <summary>
    /// Parses the stored table content and scans every row for a cell whose string Id parses as a
    /// GUID equal to cellId, returning that cell's value. Empty content, a missing id, no match or
    /// any parsing exception all give an empty string.
    /// </summary>
    private static string GetCellValue(string tableContent, Guid? cellId)
    {
        if (string.IsNullOrEmpty(tableContent) || cellId is null || cellId == Guid.Empty)
            return string.Empty;

        try
        {
            var dataTable = DataTableReaderWriter.Read(tableContent).ToDto();
            foreach (var row in dataTable.Cells)
            {
                var cellDto = row.FirstOrDefault(item => Guid.TryParse(item.Id, out var guid) && cellId == guid);
                if (cellDto is not null)
                    return cellDto.Value;
            }
        }
        catch
        { }

        return string.Empty;
    }

    private bool CanSelectDefaultCell() => SelectedTable is not null;

    /// <summary>
    /// After the dialog is confirmed, an id that is not a valid GUID is stored as Guid.Empty, which
    /// GetCellValue treats as no cell.
    /// </summary>
    private async Task SelectDefaultCell()
    {
        if (SelectedTable is null)
            return;

        SelectTableCellDialog dlg = new(SelectedTable.ToTable());
        if (!await dlg.ShowDialog<bool>(Application.Current.GetActiveWindow()))
            return;

        ((TableValueSourceDto)DataSource).CellId = Guid.TryParse(dlg.SelectedCellId, out var guid) ? guid : Guid.Empty;
        DefaultCellValue = dlg.SelectedCellValue;
    }

    /// <summary>
    /// Приводит значение во внутренних единицах измерения к единицам измерения таблицы
    /// </summary>
    /// <param name="sourceValue">Значение во внутренних единицах измерения</param>
    /// <param name="measurementsUnitId">Идентификатор единицы измерения таблицы</param>
    internal static string ConvertValueForDisplay(string sourceValue, string? measurementsUnitId)
    {
        // The value is returned unchanged when there is no unit id, when it is not a number in
        // invariant format, when the unit directory holds no natures, or when the unit is unknown
        // or basic. Only the remaining case is converted.
        if (string.IsNullOrEmpty(measurementsUnitId))
            return sourceValue;

        if (!double.TryParse(sourceValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var numValue))
            return sourceValue;

        if (UnitsDirectory.Instance.Natures.Count == 0)
            return sourceValue;

        var unit = UnitsDirectory.Instance.FindUnit(measurementsUnitId);
        if (unit is null || unit.IsBasic)
            return sourceValue;

        var convertedValue = unit.Convert(numValue, true);
        return convertedValue.ToString(CultureInfo.InvariantCulture);
    }
}
