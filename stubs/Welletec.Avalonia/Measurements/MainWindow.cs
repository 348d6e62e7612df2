// Stand-in for the maker's unit picker (Welletec.Measurements.AUI.MainWindow): the natures of UnitsDirectory.Instance
// and the units of the chosen nature; closes with true and SelectedUnitId once a unit is chosen.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Welletec.Avalonia.Controls;

namespace Welletec.Measurements.AUI;

/// <summary>Диалог выбора единицы измерения.</summary>
public class MainWindow : CustomDialog
{
	private readonly ListBox _UnitsList = new();

	public MainWindow()
	{
		Title = "Единицы измерения";
		Width = 560;
		Height = 460;
		MinWidth = 400;
		MinHeight = 300;
		SizeToContent = SizeToContent.Manual;
		WindowStartupLocation = WindowStartupLocation.CenterOwner;
		Buttons = CustomDialogButtons.OkCancel;

		var naturesList = new ListBox
		{
			ItemsSource = UnitsDirectory.Instance.Natures,
			ItemTemplate = new FuncDataTemplate<Nature>((nature, _) => new TextBlock { Text = nature?.Name })
		};
		_UnitsList.ItemTemplate = new FuncDataTemplate<Unit>((unit, _) => new TextBlock { Text = unit == null ? null : $"{unit.Designation} — {unit.Name}" });
		naturesList.SelectionChanged += (_, _) => _UnitsList.ItemsSource = (naturesList.SelectedItem as Nature)?.Units;
		_UnitsList.DoubleTapped += (_, _) =>
		{
			if (_UnitsList.SelectedItem != null && OnOk())
				Close(true);
		};
		SetValueRequired(_UnitsList, true);

		var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*"), ColumnSpacing = 8 };
		grid.Children.Add(Framed(naturesList, 0));
		grid.Children.Add(Framed(_UnitsList, 1));
		Content = grid;

		if (UnitsDirectory.Instance.Natures.Count > 0)
			naturesList.SelectedIndex = 0;
	}

	/// <summary>Идентификатор выбранной единицы измерения.</summary>
	public string SelectedUnitId { get; private set; } = string.Empty;

	protected override bool OnOk()
	{
		if (_UnitsList.SelectedItem is not Unit unit)
			return false;

		SelectedUnitId = unit.Id;
		return true;
	}

	private static Border Framed(Control control, int column)
	{
		var border = new Border
		{
			Child = control,
			BorderThickness = new Thickness(1),
			BorderBrush = Application.Current?.FindResource("Control_BorderBrush_Normal") as global::Avalonia.Media.IBrush,
			CornerRadius = new CornerRadius(4)
		};
		Grid.SetColumn(border, column);
		return border;
	}
}
