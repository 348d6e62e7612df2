// Stand-in for the maker's window (Welletec.Avalonia.Controls.CustomWindow): a window whose title band above the
// content shows TitleContent (the theme draws it).
using Avalonia;
using Avalonia.Controls;

namespace Welletec.Avalonia.Controls;

/// <summary>Окно с заголовочной областью.</summary>
public class CustomWindow : Window
{
	public static readonly StyledProperty<object?> TitleContentProperty =
		AvaloniaProperty.Register<CustomWindow, object?>(nameof(TitleContent));

	/// <summary>Содержимое заголовочной области окна.</summary>
	public object? TitleContent
	{
		get => GetValue(TitleContentProperty);
		set => SetValue(TitleContentProperty, value);
	}

	protected override Type StyleKeyOverride => typeof(CustomWindow);
}
