using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Welletec.Avalonia.Controls;
using Welletec.Calculations.Web.DataModels;
using Avalonia;
using Avalonia.Interactivity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Welletec.Calculations.UI;

/// <summary>
/// Диалог редактирования параметра расчёта.
/// </summary>
internal partial class ParameterEditDialog : CustomDialog
{
	/// <summary>
	/// Список существующих параметров.
	/// </summary>
	private readonly List<ParameterDto> _ExistingParameters;

	/// <summary>
	/// Параметр расчёта.
	/// </summary>
	private ParameterDto _Parameter;

	/// <summary>
	/// Данные параметра расчёта.
	/// </summary>
	private ParameterViewModel _ParameterViewModel;


	/// <param name="existingParameters">Список существующих параметров.</param>
	/// <param name="parameter">Параметр расчёта.</param>
	public ParameterEditDialog(List<ParameterDto> existingParameters, ParameterDto parameter)
	{
		InitializeComponent();

		_Parameter = parameter;
		_ExistingParameters = existingParameters;

		_ParameterViewModel = new ParameterViewModel(_Parameter, existingParameters, Application.Current.GetExecutionContext());
		DataContext = _ParameterViewModel;

		Loaded += OnLoaded;
	}


	/// <summary>
	/// Параметр расчёта.
	/// </summary>
	public ParameterDto Parameter
	{
		get => _Parameter;
		set
		{
			_Parameter = value;
			_ParameterViewModel = new ParameterViewModel(_Parameter, _ExistingParameters, Application.Current.GetExecutionContext());
			DataContext = _ParameterViewModel;
		}
	}

	
	/// <summary>
	/// Обработчик нажатия кнопки "Применить".
	/// </summary>
	protected override bool OnOk()
	{
		if (_ParameterViewModel.HasErrors) return false;

		// The continuation runs on the UI context so Close is called on the UI thread. A faulted
		// save or a false result leaves the dialog open; IsFaulted is checked first because Result
		// would rethrow.
		Task.Run(async () => await _ParameterViewModel.SaveAsync()).ContinueWith(task =>
		{
			if (!task.IsFaulted)
			{
				if (task.Result)
					Close(true);
			}
		}, TaskScheduler.FromCurrentSynchronizationContext());

		// Returning false keeps the dialog open; it closes only from the continuation above, after
		// a successful save.
		return false;
	}


	/// <summary>
	/// Обработчик события <see cref="CustomWindow.Loaded"/>.
	/// </summary>
	/// <param name="sender">Источник события.</param>
	/// <param name="args">Аргументы события.</param>
	private async void OnLoaded(object? sender, RoutedEventArgs args)
	{
		// Unsubscribe so initialization runs only on the first load.
		Loaded -= OnLoaded;

		try
		{
			await _ParameterViewModel.InitializeAsync(default);
		}
		catch (Exception ex)
		{
			// An exception escaping an async void handler has no caller to catch it, so it is
			// shown here.
			await MessageDialog.ShowException(this.GetActiveWindow(), UI.Resources.CalculationsEditor, ex);
		}
	}
}
