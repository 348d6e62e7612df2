// Stand-in for the maker's dialog window (Welletec.Avalonia.Controls.CustomDialog): content above a row of OK/Cancel
// buttons; OK checks the fields marked ValueRequired, then asks OnOk() and closes with true; Cancel closes with false.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;

namespace Welletec.Avalonia.Controls;

/// <summary>Набор кнопок диалога.</summary>
public enum CustomDialogButtons
{
	None,
	OK,
	OkCancel
}

/// <summary>Диалоговое окно.</summary>
public class CustomDialog : CustomWindow
{
	public static readonly StyledProperty<CustomDialogButtons> ButtonsProperty =
		AvaloniaProperty.Register<CustomDialog, CustomDialogButtons>(nameof(Buttons), CustomDialogButtons.OkCancel);

	/// <summary>Признак поля, которое должно быть заполнено для закрытия диалога кнопкой OK.</summary>
	public static readonly AttachedProperty<bool> ValueRequiredProperty =
		AvaloniaProperty.RegisterAttached<CustomDialog, Control, bool>("ValueRequired");

	static CustomDialog()
	{
		ValueRequiredProperty.Changed.AddClassHandler<Control>((control, args) =>
		{
			if (args.GetNewValue<bool>())
				control.PropertyChanged += OnRequiredControlPropertyChanged;
			else
				control.PropertyChanged -= OnRequiredControlPropertyChanged;
		});
	}

	public CustomDialog()
	{
		SizeToContent = SizeToContent.Height;
		CanMinimize = false;
	}

	/// <summary>Кнопки диалога.</summary>
	public CustomDialogButtons Buttons
	{
		get => GetValue(ButtonsProperty);
		set => SetValue(ButtonsProperty, value);
	}

	public static bool GetValueRequired(Control control) => control.GetValue(ValueRequiredProperty);

	public static void SetValueRequired(Control control, bool value) => control.SetValue(ValueRequiredProperty, value);

	protected override Type StyleKeyOverride => typeof(CustomDialog);

	/// <summary>
	/// Вызывается по кнопке OK после проверки обязательных полей; диалог закрывается с результатом true, если метод
	/// вернул true.
	/// </summary>
	protected virtual bool OnOk() => true;

	protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
	{
		base.OnApplyTemplate(e);

		if (e.NameScope.Find<Button>("PART_OkButton") is { } okButton)
			okButton.Click += OnOkButtonClick;
		if (e.NameScope.Find<Button>("PART_CancelButton") is { } cancelButton)
			cancelButton.Click += OnCancelButtonClick;
	}

	protected override void OnKeyDown(KeyEventArgs e)
	{
		base.OnKeyDown(e);
		if (e.Key == Key.Escape && !e.Handled && Buttons != CustomDialogButtons.OkCancel)
		{
			e.Handled = true;
			Close(false);
		}
	}

	private void OnOkButtonClick(object? sender, RoutedEventArgs e)
	{
		e.Handled = true;
		if (CheckRequiredValues() && OnOk())
			Close(true);
	}

	private void OnCancelButtonClick(object? sender, RoutedEventArgs e)
	{
		e.Handled = true;
		Close(false);
	}

	private bool CheckRequiredValues()
	{
		var isValid = true;
		foreach (var control in this.GetVisualDescendants().OfType<Control>().ToList())
		{
			if (!GetValueRequired(control) || !control.IsEffectivelyVisible || !control.IsEffectivelyEnabled || !IsEmpty(control))
				continue;

			DataValidationErrors.SetError(control, new DataValidationException(ValueRequiredError.Instance));
			if (isValid)
				control.Focus();
			isValid = false;
		}

		return isValid;
	}

	private static bool IsEmpty(Control control) => control switch
	{
		TextBox textBox => string.IsNullOrWhiteSpace(textBox.Text),
		SelectingItemsControl selector => selector.SelectedItem == null,
		_ => false
	};

	private static void OnRequiredControlPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
	{
		if (sender is Control control && (e.Property == TextBox.TextProperty || e.Property == SelectingItemsControl.SelectedItemProperty) &&
			!IsEmpty(control) && DataValidationErrors.GetErrors(control)?.OfType<object>().All(error => error == ValueRequiredError.Instance) == true)
			DataValidationErrors.ClearErrors(control);
	}

	/// <summary>Ошибка незаполненного обязательного поля.</summary>
	private sealed class ValueRequiredError
	{
		public static readonly ValueRequiredError Instance = new();

		public override string ToString() => global::Welletec.Resources.ValueRequired;
	}
}
