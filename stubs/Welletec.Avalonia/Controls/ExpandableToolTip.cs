// Stand-in for the maker's tool tip helper (Welletec.Avalonia.Controls.ExpandableToolTip): attached ToolTip (a title)
// and Description (a longer text under it) that together make the control's tool tip.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Welletec.Avalonia.Controls;

/// <summary>Всплывающая подсказка с заголовком и описанием.</summary>
public class ExpandableToolTip : AvaloniaObject
{
	public static readonly AttachedProperty<string?> ToolTipProperty =
		AvaloniaProperty.RegisterAttached<ExpandableToolTip, Control, string?>("ToolTip");

	public static readonly AttachedProperty<string?> DescriptionProperty =
		AvaloniaProperty.RegisterAttached<ExpandableToolTip, Control, string?>("Description");

	static ExpandableToolTip()
	{
		ToolTipProperty.Changed.AddClassHandler<Control>((control, _) => Update(control));
		DescriptionProperty.Changed.AddClassHandler<Control>((control, _) => Update(control));
	}

	public static string? GetToolTip(Control control) => control.GetValue(ToolTipProperty);

	public static void SetToolTip(Control control, string? value) => control.SetValue(ToolTipProperty, value);

	public static string? GetDescription(Control control) => control.GetValue(DescriptionProperty);

	public static void SetDescription(Control control, string? value) => control.SetValue(DescriptionProperty, value);

	private static void Update(Control control)
	{
		var title = GetToolTip(control);
		var description = GetDescription(control);
		if (string.IsNullOrEmpty(description))
		{
			ToolTip.SetTip(control, string.IsNullOrEmpty(title) ? null : title);
			return;
		}

		var panel = new StackPanel { MaxWidth = 320 };
		if (!string.IsNullOrEmpty(title))
			panel.Children.Add(new TextBlock { Text = title, FontWeight = FontWeight.SemiBold });
		panel.Children.Add(new TextBlock { Text = description, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });
		ToolTip.SetTip(control, panel);
	}
}
