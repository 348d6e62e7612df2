using Avalonia;
using Welletec.Avalonia.Controls;
using Welletec.Calculations.Web.DataModels;

namespace Welletec.Calculations.UI;

/// <summary>
/// Диалог создания и редактирования таблицы: имя и единица измерения.
/// </summary>
internal partial class TableEditDialog : CustomDialog
{
    private readonly List<string> _ProhibitedNames;
    private TableDto _Table = new();
    private TableViewModel? _TableViewModel;

    /// <param name="prohibitedNames">Имена других таблиц.</param>
    public TableEditDialog(List<string> prohibitedNames)
    {
        InitializeComponent();
        _ProhibitedNames = prohibitedNames;
    }

    /// <summary>
    /// Таблица; после сохранения содержит присвоенный сервером идентификатор.
    /// </summary>
    public TableDto Table
    {
        get => _Table;
        set
        {
            _Table = value;
            _TableViewModel = new TableViewModel(value, _ProhibitedNames, Application.Current.GetExecutionContext());
            DataContext = _TableViewModel;
        }
    }

    /// <inheritdoc/>
    protected override bool OnOk()
    {
        if (_TableViewModel is null || _TableViewModel.HasErrors) return false;

        // The dialog closes only after a successful save; a failed one keeps it open with the errors.
        Task.Run(async () => await _TableViewModel.SaveAsync()).ContinueWith(task =>
        {
            if (!task.IsFaulted && task.Result)
                Close(true);
        }, TaskScheduler.FromCurrentSynchronizationContext());
        return false;
    }
}
