using Welletec.Calculations.Web.DataModels;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using System.Threading;

namespace Welletec.Calculations.UI;

/// <summary>
/// Список параметров расчёта, выбранного в дереве расчётов.
/// </summary>
public partial class CalculationParametersView : UserControl
{
	public static readonly StyledProperty<CalculationDto?> CalculationProperty =
		AvaloniaProperty.Register<CalculationParametersView, CalculationDto?>(nameof(Calculation));

	/// <summary>
	/// Скопированный или вырезанный параметр. Буфер обмена хранит его по слабой ссылке, а список, из которого он взят,
	/// заменяется при выборе другого расчёта; ссылка здесь позволяет вставить параметр в другой расчёт.
	/// </summary>
	private object? _ClipboardObject;

	public CalculationParametersView()
	{
		InitializeComponent();
		ClipboardManager.Changed += (_, _) =>
		{
			_ClipboardObject = ClipboardManager.StoredObject;
			(DataContext as CalculationParametersViewModel)?.UpdateCommands();
		};
	}

	/// <summary>
	/// Расчёт, параметры которого показываются.
	/// </summary>
	public CalculationDto? Calculation
	{
		get => GetValue(CalculationProperty);
		set => SetValue(CalculationProperty, value);
	}

	protected override async void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);
		if (change.Property != CalculationProperty
			|| !this.TryFindResource(typeof(ExecutionContext), null, out var context) || context is not ExecutionContext executionContext)
			return;

		// Each selection gets its own view model, so a late answer for an earlier selection does
		// not reach the shown list.
		var viewModel = new CalculationParametersViewModel(Calculation, executionContext);
		DataContext = viewModel;
		await viewModel.InitializeAsync(CancellationToken.None);
	}

	private void OnParametersListDoubleTapped(object? sender, TappedEventArgs e)
	{
		var command = (DataContext as CalculationParametersViewModel)?.EditParameterCommand;
		if (command?.CanExecute(null) == true)
			command.Execute(null);
	}
}
