using Avalonia.Controls;

namespace Welletec.Calculations.UI;

/// <summary>
/// Раздел «Расчёты»: дерево расчётов и параметры выбранного расчёта.
/// </summary>
public partial class CalculationsSectionView : UserControl
{
	public CalculationsSectionView() => InitializeComponent();
}
