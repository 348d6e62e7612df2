using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Welletec.Calculations.Web;

namespace Welletec.Calculations.UI;

/// <summary>
/// Представление ячейки таблицы в <see cref="DataTableView"/>; контекст данных — <see cref="DataTableCell"/>.
/// </summary>
internal partial class DataTableCellView : UserControl
{
    private bool _IsSelected;

    /// <summary>
    /// Создаёт представление ячейки.
    /// </summary>
    public DataTableCellView()
    {
        InitializeComponent();
        _ValueBox.KeyDown += OnValueBoxKeyDown;
        _ValueBox.LostFocus += (_, _) => EndEdit(true);
    }

    /// <summary>
    /// Происходит, когда пользователь выбирает ячейку.
    /// </summary>
    public event EventHandler? Selected;

    /// <summary>
    /// Получает или задаёт признак выделения ячейки.
    /// </summary>
    public bool IsSelected
    {
        get => _IsSelected;
        set
        {
            _IsSelected = value;
            _CellBorder.Classes.Set("selected", value);
            if (!value) EndEdit(true);
        }
    }

    /// <summary>
    /// Получает или задаёт результат проверки ячейки-условия.
    /// </summary>
    public bool CheckResult { get; set; } = true;

    /// <summary>
    /// Начинает редактирование значения ячейки.
    /// </summary>
    public void BeginEdit()
    {
        if (DataContext is not DataTableCell cell) return;
        _ValueBox.Text = cell.Value;
        _ValueBlock.IsVisible = false;
        _ValueBox.IsVisible = true;
        _ValueBox.Focus();
        _ValueBox.SelectAll();
    }

    /// <inheritdoc/>
    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is not DataTableCell cell) return;

        _CellBorder.Classes.Set("toprow", cell.Row.Index == 0);
        _CellBorder.Classes.Set("firstcolumn", cell.Column.Index == 0);
        _CellBorder.Classes.Set("lastcolumn", cell.Row.Index == 0 && cell.Column.Index + cell.ColumnSpan == cell.Row.Table.Columns.Count);
        if (cell.Style is not { } style) return;

        _CellBorder.Background = new SolidColorBrush(Color.FromArgb(style.Background.A, style.Background.R, style.Background.G, style.Background.B));
        _ValueBlock.Foreground = new SolidColorBrush(Color.FromArgb(style.Foreground.A, style.Foreground.R, style.Foreground.G, style.Foreground.B));
        if (style.FontSize > 0) _ValueBlock.FontSize = style.FontSize;
        _ValueBlock.FontWeight = style.FontWeight switch { "bold" or "bolder" => FontWeight.Bold, "lighter" => FontWeight.Light, _ => FontWeight.Normal };
        _ValueBlock.FontStyle = style.FontStyle switch { "italic" => FontStyle.Italic, "oblique" => FontStyle.Oblique, _ => FontStyle.Normal };
    }

    /// <inheritdoc/>
    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        if (!_ValueBox.IsVisible) Selected?.Invoke(this, EventArgs.Empty);
    }

    private void OnValueBoxKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key is not (Key.Enter or Key.Escape)) return;
        EndEdit(e.Key == Key.Enter);
        e.Handled = true;
    }

    private void EndEdit(bool accept)
    {
        if (!_ValueBox.IsVisible) return;
        if (accept && DataContext is DataTableCell cell) cell.Value = _ValueBox.Text ?? string.Empty;
        _ValueBox.IsVisible = false;
        _ValueBlock.IsVisible = true;
    }
}
