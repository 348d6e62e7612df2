using Avalonia;
using Avalonia.Interactivity;
using Serilog;
using Welletec.Avalonia.Controls;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.Web.DataModels;

namespace Welletec.Calculations.UI;

/// <summary>
/// Диалог редактирования содержимого таблицы.
/// </summary>
internal partial class EditTableContentDialog : CustomDialog
{
    private readonly ILogger _Logger = Log.ForContext<EditTableContentDialog>();
    private readonly TableContentEditorViewModel _ViewModel;

    /// <param name="table">Таблица; сохранённое содержимое записывается в неё.</param>
    public EditTableContentDialog(TableDto table)
    {
        InitializeComponent();
        _ViewModel = new TableContentEditorViewModel(table, Application.Current.GetExecutionContext());
        DataContext = _ViewModel;
        // The cell chosen in the view is the one the editor's commands act on.
        _DataTableView.SelectedCellChanged += (_, _) => _ViewModel.SelectedCell = _DataTableView.SelectedCell;
        Loaded += OnLoaded;
    }

    /// <inheritdoc/>
    protected override bool OnOk()
    {
        Task.Run(async () => await _ViewModel.SaveAsync()).ContinueWith(task =>
        {
            if (!task.IsFaulted && task.Result)
                Close(true);
        }, TaskScheduler.FromCurrentSynchronizationContext());
        return false;
    }

    private async void OnLoaded(object? sender, RoutedEventArgs e)
    {
        Loaded -= OnLoaded;
        try
        {
            await _ViewModel.InitializeAsync(CancellationToken.None);
        }
        catch (Exception ex)
        {
            _Logger.Error(ex, "Не удалось загрузить содержимое таблицы");
            await MessageDialog.ShowException(this, UI.Resources.CalculationsEditor, ex);
        }
    }
}
