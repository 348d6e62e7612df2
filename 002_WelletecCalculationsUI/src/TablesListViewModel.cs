/*
 * Shows every table from the directory in a sorted list and offers create, edit, delete, copy and
 * show-linked-parameters actions on it. All commands need the Normal state, and every one except
 * create also needs a selected item. Each action opens a dialog and then updates Items and
 * SelectedItem, either by posting to the UI thread or through a continuation scheduled on the
 * captured synchronization context. Delete and copy run their server calls on the thread pool and
 * leave the list untouched when those calls fail.
 */
namespace Welletec.Calculations.UI;

using Welletec.Avalonia;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.Web;
using Welletec.Calculations.Web.DataModels;
using Welletec.Collections;
using global::Avalonia;
using global::Avalonia.Input;
using global::Avalonia.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

/// <summary>
/// ViewModel списка таблиц
/// </summary>
internal class TablesListViewModel : StatefulViewModelBase
{
    private readonly Serilog.ILogger _Logger = Serilog.Log.ForContext<TablesListViewModel>();
    private readonly ExecutionContext _Context;
    private readonly RelayCommand _AddTableCommand;
    private readonly RelayCommand _EditTableCommand;
    private readonly RelayCommand _RemoveTableCommand;
    private readonly RelayCommand _CopyTableCommand;
    private readonly RelayCommand _ShowAssociatedParametersCommand;

    private TableListItemViewModel? _SelectedItem;


    /// <summary>
    /// Инициализирует экземпляр класса <see cref="TablesListViewModel"/>
    /// </summary>
    /// <param name="executionContext">Контекст выполнения расчетов</param>
    public TablesListViewModel(ExecutionContext executionContext)
    {
        _Context = executionContext;
        // Items keeps its order through the supplied comparer, and the Name property is registered
        // with the collection as one it monitors.
        Items = new(new TableListItemViewModelComparer());
        Items.MonitoredParameters.Add(nameof(TableListItemViewModel.Name));

        // Each command gets a keyboard gesture here: Ctrl+N creates, F3 edits, Delete removes,
        // Ctrl+C copies and Ctrl+P shows linked parameters.
        _AddTableCommand = CreateCommand(async param => await AddTable(),
            param => State == ViewModelState.Normal)!;
        _AddTableCommand.GestureKey = Key.N;
        _AddTableCommand.GestureModifier = KeyModifiers.Control;

        _EditTableCommand = CreateCommand(async param => await EditTable(),
            param => State == ViewModelState.Normal && SelectedItem is not null)!;
        _EditTableCommand.GestureKey = Key.F3;

        _RemoveTableCommand = CreateCommand(async param => await RemoveTable(),
            param => State == ViewModelState.Normal && SelectedItem is not null)!;
        _RemoveTableCommand.GestureKey = Key.Delete;

        _CopyTableCommand = CreateCommand(async param => await CopyTable(),
            param => State == ViewModelState.Normal && SelectedItem is not null)!;
        _CopyTableCommand.GestureKey = Key.C;
        _CopyTableCommand.GestureModifier = KeyModifiers.Control;

        _ShowAssociatedParametersCommand = CreateCommand(async param => await ShowAssociatedParameters(),
            param => State == ViewModelState.Normal && SelectedItem is not null)!;
        _ShowAssociatedParametersCommand.GestureKey = Key.P;
        _ShowAssociatedParametersCommand.GestureModifier = KeyModifiers.Control;
    }

    /// <summary>
    /// Возвращает список таблиц
    /// </summary>
    public SortedObservableCollection<TableListItemViewModel> Items { get; }

    /// <summary>
    /// Возвращает или задает выделенный элемент таблицы
    /// </summary>
    public TableListItemViewModel? SelectedItem
    {
        get => _SelectedItem;
        set => SetFieldAndUpdateCommands(ref _SelectedItem, value);
    }

    /// <summary>
    /// Возвращает команду "Создать таблицу"
    /// </summary>
    public ICommand AddTableCommand => _AddTableCommand;

    /// <summary>
    /// Возвращает команду "Отредактировать таблицу"
    /// </summary>
    public ICommand EditTableCommand => _EditTableCommand;

    /// <summary>
    /// Возвращает команду "Удалить таблицу"
    /// </summary>
    public ICommand RemoveTableCommand => _RemoveTableCommand;

    /// <summary>
    /// Возвращает команду "Скопировать таблицу"
    /// </summary>
    public ICommand CopyTableCommand => _CopyTableCommand;

    /// <summary>
    /// Возвращает команду "Показать связанные параметры"
    /// </summary>
    public ICommand ShowAssociatedParametersCommand => _ShowAssociatedParametersCommand;


    /// <summary>
    /// Инициализирует представление
    /// </summary>
    /// <param name="cancellationToken">Маркер отмены</param>
    public async Task InitializeAsync(CancellationToken cancellationToken)
    {
        // The selection and the list are reset before loading, so calling this again reloads from
        // scratch instead of adding to the old items.
        SelectedItem = null;
        Items.Clear();

        State = ViewModelState.Initializing;

        try
        {
            var tables = await _Context.Directory.Tables.GetAllAsync(new(), cancellationToken);
            foreach (var table in tables)
                Items.Add(new TableListItemViewModel(table, _Context));

            // When the list is not empty, the first item in sorted order is selected, so the item
            // commands are enabled right away.
            if (Items.Count > 0)
                SelectedItem = Items[0];

            State = ViewModelState.Normal;
        }
        catch (Exception)
        {
            // The error is rethrown after the Error state is set, so the caller still sees the
            // failure.
            State = ViewModelState.Error;
            throw;
        }
    }


    private async Task AddTable()
    {
        // The names of existing tables are passed to the dialog, so a new name can be
        // checked against them.
        var tableNames = Items.Select(item => item.Name).ToList() ?? [];
        TableEditDialog dlg = new(tableNames)
        {
            Title = Resources.CreateTableTitle,
        };

        HtmlHelpProvider.SetTopic(dlg, "ce_add_tabl");
        // A new table starts with the serialized form of an empty DataTable as its content.
        dlg.Table = new TableDto
        {
            Content = (string)DataTableReaderWriter.Write(new DataTable())
        };

        if (!await dlg.ShowDialog<bool>(Application.Current.GetActiveWindow()))
            return;

        var item = new TableListItemViewModel(dlg.Table, _Context);

        // Adding and selecting are posted in this order, so the item is already in Items when it
        // becomes selected.
        Dispatcher.UIThread.Post(() => Items.Add(item));
        Dispatcher.UIThread.Post(() => SelectedItem = item);
    }

    private async Task EditTable()
    {
        if (SelectedItem is null) return;

        // The edited table's own name is left out, so saving it under its current name does not
        // count as a clash.
        var tableNames = Items.Where(item => item.Id != SelectedItem.Id).Select(item => item.Name).ToList() ?? [];
        TableEditDialog dlg = new(tableNames)
        {
            Title = Resources.EditTableTitle,
            Table = SelectedItem.ToTable().Clone() //чтобы измененияв предстатлении не влияли на оригинал до сохранения
        };

        HtmlHelpProvider.SetTopic(dlg, "ce_edit_tabl");
        if (!await dlg.ShowDialog<bool>(Application.Current.GetActiveWindow()))
            return;

        // The confirmed data is applied to the existing item, and it is then selected again by id.
        Dispatcher.UIThread.Post(() => SelectedItem.ApplyTableData(dlg.Table));
        Dispatcher.UIThread.Post(() => SelectedItem = Items.FirstOrDefault(item => item.Id == dlg.Table.Id));
    }

    private async Task RemoveTable(CancellationToken cancellationToken = default)
    {
        if (SelectedItem is null) return;

        // Only the number of parameters that use the table is needed here, to warn about them in
        // the confirmation text.
        var parameters = await _Context.Directory.Parameters.FindAsync(new FindParametersRequestDto()
        {
            UsingTableId = SelectedItem.Id,
            WithPaths = false
        }, cancellationToken);

        var result = await MessageDialog.ShowAsync(Application.Current.GetActiveWindow(),
                   Resources.CalculationsEditor,
                   string.Format(Resources.RemoveTableQuestion, SelectedItem.Name),
                   parameters.Count > 0 ? string.Format(Resources.TableHasAssociatedParameters, parameters.Count) : string.Empty,
                   string.Empty,
                   MessageDialogButton.YesNo,
                   MessageDialogResult.Yes,
                   MessageDialogIcon.Warning);

        // None, from a dialog closed without a choice, cancels the delete just as No does.
        if (result is MessageDialogResult.None or MessageDialogResult.No)
            return;

        await Task.Run(
                async () =>
                {
                    try
                    {
                        await _Context.Directory.Tables.DeleteAsync(SelectedItem.ToTable().Id);
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and shown, then rethrown so the continuation sees
                        // IsFaulted and keeps the item in the list.
                        _Logger.Error(ex, "Не удалось удалить таблицу {TableName}", SelectedItem.Name);
                        await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex);
                        throw;
                    }
                }
            )
            .ContinueWith(
                task =>
                {
                    if (task.IsFaulted)
                        return;

                    // The index is read before removal so the next selection can stay in the same
                    // place.
                    var index = Items.IndexOf(SelectedItem);
                    Items.Remove(SelectedItem);

                    if (!Items.Any())
                    {
                        SelectedItem = null;
                        return;
                    }

                    // If the removed item was first, the new first item is selected.
                    if (index == 0 && Items.Any())
                    {
                        SelectedItem = Items[0];
                        return;
                    }

                    // If the removed item was last, the index now equals Count, so the new last
                    // item is selected. For A,B,C with C removed, index 2 equals Count 2 and B is
                    // selected.
                    if (Items.Count == index)
                    {
                        SelectedItem = Items[^1];
                        return;
                    }

                    // In any other case the item that moved into the freed index is selected. For
                    // A,B,C with B removed, Items[1] is C.
                    if (Items.Count > index)
                    {
                        SelectedItem = Items[index];
                        return;
                    }

                    SelectedItem = null;

                },
                TaskScheduler.FromCurrentSynchronizationContext()
            );
    }

    private async Task CopyTable()
    {
        if (SelectedItem is null)
            return;

        var tableNames = Items.Select(item => item.Name).ToList() ?? [];
        TableDto newTable = new()
        {
            Content = SelectedItem.ToTable().Content,
            Name = $"{SelectedItem.Name} ({DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()})"
        };
        // The name with its suffix is capped at 100 characters by cutting the excess from the
        // original name. A 110-character result drops the last 10 characters of the source name
        // before the suffix is added again.
        if (newTable.Name.Length > 100)
            newTable.Name = $"{SelectedItem.Name[..(SelectedItem.Name.Length - (newTable.Name.Length - 100))]} ({DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()})";
        newTable.MeasurementsUnitId = SelectedItem.MeasurementsUnitId;

        var tableViewModel = new TableViewModel(newTable, tableNames, _Context);
        // The copy is added to the list only when the save completed without a fault and SaveAsync
        // returned true.
        await Task.Run(async () => await tableViewModel.SaveAsync())
            .ContinueWith(
                task =>
                {
                    if (task.IsFaulted || !task.Result)
                        return;

                    var item = new TableListItemViewModel(newTable, _Context);

                    Dispatcher.UIThread.Post(() => Items.Add(item));
                    Dispatcher.UIThread.Post(() => SelectedItem = item);
                },
                TaskScheduler.FromCurrentSynchronizationContext()
            );
    }

    /// <summary>
    /// SelectedItem can be assumed non-null because the command is enabled only while an item is
    /// selected. Paths are requested here because the dialog lists each linked parameter.
    /// </summary>
    private async Task ShowAssociatedParameters(CancellationToken cancellationToken = default)
    {
        var parameters = await _Context.Directory.Parameters.FindAsync(new FindParametersRequestDto()
        {
            UsingTableId = SelectedItem!.Id,
            WithPaths = true
        }, cancellationToken);

        var dlg = new TableAssociatedParametersDialog()
        {
            AssociatedParameters = parameters
        };

        await dlg.ShowDialog<bool>(Application.Current?.GetActiveWindow());
    }
}
