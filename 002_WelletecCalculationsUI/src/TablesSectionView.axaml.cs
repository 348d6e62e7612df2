using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Serilog;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;

namespace Welletec.Calculations.UI;

/// <summary>
/// Раздел «Таблицы»: список таблиц и содержимое выбранной таблицы.
/// </summary>
public partial class TablesSectionView : UserControl
{
    private readonly ILogger _Logger = Log.ForContext<TablesSectionView>();
    private ExecutionContext? _Context;
    private TableListItemViewModel? _ShownItem;

    public TablesSectionView()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    private async void OnLoaded(object? sender, RoutedEventArgs e)
    {
        Loaded -= OnLoaded;
        if (!this.TryFindResource(typeof(ExecutionContext), null, out var context) || context is not ExecutionContext executionContext)
            return;

        _Context = executionContext;
        var viewModel = new TablesListViewModel(executionContext);
        viewModel.PropertyChanged += OnListPropertyChanged;
        DataContext = viewModel;
        try
        {
            await viewModel.InitializeAsync(CancellationToken.None);
        }
        catch (Exception ex)
        {
            _Logger.Error(ex, "Не удалось загрузить список таблиц");
            await MessageDialog.ShowException(Application.Current.GetActiveWindow(), UI.Resources.CalculationsEditor, ex);
        }
    }

    private async void OnListPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(TablesListViewModel.SelectedItem) || sender is not TablesListViewModel list || list.SelectedItem == _ShownItem)
            return;

        if (_ShownItem is not null)
            _ShownItem.PropertyChanged -= OnShownItemPropertyChanged;
        _ShownItem = list.SelectedItem;
        if (_ShownItem is not null)
            _ShownItem.PropertyChanged += OnShownItemPropertyChanged;
        await ShowContentAsync();
    }

    // The item raises a change after the edit dialog applied a new name or unit; the content is
    // read again, because a unit change converts it.
    private async void OnShownItemPropertyChanged(object? sender, PropertyChangedEventArgs e) => await ShowContentAsync();

    private async Task ShowContentAsync()
    {
        // Each selection gets its own view model, so a late answer for an earlier one is not shown.
        var viewModel = new TableContentViewModel(_ShownItem?.ToTable(), _Context!);
        _ContentPanel.DataContext = viewModel;
        await viewModel.InitializeAsync(CancellationToken.None);
    }
}
