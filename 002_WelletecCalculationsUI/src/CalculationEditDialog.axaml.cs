using Welletec.Avalonia.Controls;
using Welletec.Calculations.Web.DataModels;
using Avalonia;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Welletec.Calculations.UI;

/// <summary>
/// Диалог создания и изменения расчёта или группы расчётов.
/// </summary>
internal partial class CalculationEditDialog : CustomDialog
{
	private readonly List<string> _ExistingNames;
	private CalculationDto _Calculation;
	private CalculationViewModel _CalculationViewModel;

	/// <param name="existingNames">Имена, уже занятые соседними расчётами.</param>
	public CalculationEditDialog(List<string> existingNames)
	{
		InitializeComponent();
		_ExistingNames = existingNames;
	}

	/// <summary>
	/// Расчёт или группа расчётов.
	/// </summary>
	public CalculationDto Calculation
	{
		get => _Calculation;
		set
		{
			_Calculation = value;
			_CalculationViewModel = new CalculationViewModel(_Calculation, _ExistingNames, Application.Current.GetExecutionContext());
			DataContext = _CalculationViewModel;
		}
	}

	/// <summary>
	/// Сохраняет расчёт и закрывает диалог, если сохранение удалось.
	/// </summary>
	protected override bool OnOk()
	{
		if (_CalculationViewModel.HasErrors) return false;

		Task.Run(async () => await _CalculationViewModel.SaveAsync()).ContinueWith(task =>
		{
			if (!task.IsFaulted && task.Result)
				Close(true);
		}, TaskScheduler.FromCurrentSynchronizationContext());

		return false;
	}
}
