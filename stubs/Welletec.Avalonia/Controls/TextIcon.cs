// Stand-in for the maker's glyph icons (Welletec.Avalonia.Controls.TextIcon and IconBlock): a text block showing the
// glyph given as Source (a character or a string of the current font; private-use glyphs of the maker's icon font,
// which is not to be had, are left blank); IconBlock has the theme's icon size.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace Welletec.Avalonia.Controls;

/// <summary>Значок-символ, размер которого задаётся размером шрифта.</summary>
public class TextIcon : TextBlock
{
	public static readonly StyledProperty<object?> SourceProperty =
		AvaloniaProperty.Register<TextIcon, object?>(nameof(Source));

	static TextIcon()
	{
		SourceProperty.Changed.AddClassHandler<TextIcon>((icon, args) => icon.Text = ToText(args.NewValue));
		VerticalAlignmentProperty.OverrideDefaultValue<TextIcon>(VerticalAlignment.Center);
		TextAlignmentProperty.OverrideDefaultValue<TextIcon>(TextAlignment.Center);
	}

	/// <summary>
	/// Текст значка; символы области частного использования (глифы шрифта значков, которого нет) не показываются.
	/// </summary>
	private static string? ToText(object? source) =>
		source?.ToString() is { } text && text.All(symbol => symbol is >= '\uE000' and <= '\uF8FF') ? string.Empty : source?.ToString();

	/// <summary>Символ значка.</summary>
	public object? Source
	{
		get => GetValue(SourceProperty);
		set => SetValue(SourceProperty, value);
	}
}

/// <summary>Значок-символ стандартного размера.</summary>
public class IconBlock : TextIcon
{
	static IconBlock()
	{
		FontSizeProperty.OverrideDefaultValue<IconBlock>(16);
		HorizontalAlignmentProperty.OverrideDefaultValue<IconBlock>(HorizontalAlignment.Center);
	}
}
