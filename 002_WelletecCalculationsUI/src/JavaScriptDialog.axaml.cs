using Welletec.Avalonia.Controls;
using Avalonia.Controls;
using Avalonia.Input;
using System.Linq;

namespace Welletec.Calculations.UI;

/// <summary>
/// Диалог редактирования формулы (выражения JavaScript) вычисляемого параметра: редактор с
/// подсветкой найденного текста и список математических функций и констант для вставки.
/// </summary>
internal partial class JavaScriptDialog : CustomDialog
{
	private static readonly string[] _Functions = ["abs", "acos", "asin", "atan", "atan2", "ceil", "cos", "exp", "floor", "log", "max", "min", "pow", "round", "sin", "sqrt", "tan"];
	private static readonly string[] _Constants = ["E", "LN2", "LN10", "LOG2E", "LOG10E", "PI", "SQRT1_2", "SQRT2"];

	private readonly CalculableParameterValueSourceViewModel _ValueSource;
	private readonly ColorizeFindedText _SearchColorizer = new();

	public JavaScriptDialog(CalculableParameterValueSourceViewModel valueSource, ExecutionContext executionContext)
	{
		InitializeComponent();
		_ValueSource = valueSource;
		_FormulaEditor.Text = valueSource.Formula ?? string.Empty;
		_FormulaEditor.TextArea.TextView.LineTransformers.Add(_SearchColorizer);
		_MathItemsList.ItemsSource = _Functions.Select(item => new MathItemViewModel(MathItemViewModel.ItemType.Function, $"Math.{item}()"))
			.Concat(_Constants.Select(item => new MathItemViewModel(MathItemViewModel.ItemType.Constant, $"Math.{item}")))
			.ToList();
	}

	/// <summary>
	/// Переносит формулу в источник значения параметра.
	/// </summary>
	protected override bool OnOk()
	{
		_ValueSource.Formula = _FormulaEditor.Text;
		return true;
	}

	private void OnSearchTextChanged(object? sender, TextChangedEventArgs e)
	{
		_SearchColorizer.SetText(_SearchTextBox.Text ?? string.Empty);
		_FormulaEditor.TextArea.TextView.Redraw();
	}

	private void OnMathItemDoubleTapped(object? sender, TappedEventArgs e)
	{
		if (_MathItemsList.SelectedItem is not MathItemViewModel item)
			return;
		_FormulaEditor.Document.Insert(_FormulaEditor.CaretOffset, item.Text);
		_FormulaEditor.Focus();
	}
}
