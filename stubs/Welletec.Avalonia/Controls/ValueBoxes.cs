// Stand-in for the maker's number boxes (Welletec.Avalonia.Controls.IntegerValueBox and DoubleValueBox): text boxes
// that parse their text into Value (current culture, invariant accepted) and show a format error while it does not parse.
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;

namespace Welletec.Avalonia.Controls;

/// <summary>Поле ввода числового значения.</summary>
public abstract class ValueBox<T> : TextBox where T : struct
{
	public static readonly StyledProperty<T> ValueProperty =
		AvaloniaProperty.Register<ValueBox<T>, T>(nameof(Value), defaultBindingMode: BindingMode.TwoWay, enableDataValidation: true);

	private bool _IsUpdating;

	private bool _HasFormatError;

	protected ValueBox()
	{
		Text = Format(Value);
	}

	/// <summary>Значение.</summary>
	public T Value
	{
		get => GetValue(ValueProperty);
		set => SetValue(ValueProperty, value);
	}

	protected override Type StyleKeyOverride => typeof(TextBox);

	protected abstract bool TryParse(string text, IFormatProvider provider, out T value);

	protected abstract string Format(T value);

	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);
		if (_IsUpdating)
			return;

		_IsUpdating = true;
		try
		{
			if (change.Property == ValueProperty)
			{
				if (!TryParse(Text ?? string.Empty, CultureInfo.CurrentCulture, out var current) || !current.Equals(Value))
				{
					Text = Format(Value);
					ShowFormatError(false);
				}
			}
			else if (change.Property == TextProperty)
			{
				var text = (Text ?? string.Empty).Trim();
				var isValid = TryParse(text, CultureInfo.CurrentCulture, out var value) || TryParse(text, CultureInfo.InvariantCulture, out value);
				ShowFormatError(!isValid);
				if (isValid)
					Value = value;
			}
		}
		finally
		{
			_IsUpdating = false;
		}
	}

	protected override void UpdateDataValidation(AvaloniaProperty property, BindingValueType state, Exception? error)
	{
		base.UpdateDataValidation(property, state, error);
		if (property == ValueProperty && !_HasFormatError)
			DataValidationErrors.SetError(this, error);
	}

	private void ShowFormatError(bool hasError)
	{
		if (hasError)
			DataValidationErrors.SetError(this, new DataValidationException(global::Welletec.Resources.ValueHasIncorrectFormat));
		else if (_HasFormatError)
			DataValidationErrors.ClearErrors(this);
		_HasFormatError = hasError;
	}
}

/// <summary>Поле ввода целого числа.</summary>
public class IntegerValueBox : ValueBox<int>
{
	protected override bool TryParse(string text, IFormatProvider provider, out int value) =>
		int.TryParse(text, NumberStyles.Integer, provider, out value);

	protected override string Format(int value) => value.ToString(CultureInfo.CurrentCulture);
}

/// <summary>Поле ввода вещественного числа.</summary>
public class DoubleValueBox : ValueBox<double>
{
	protected override bool TryParse(string text, IFormatProvider provider, out double value) =>
		double.TryParse(text, NumberStyles.Float, provider, out value);

	protected override string Format(double value) => value.ToString("R", CultureInfo.CurrentCulture);
}
