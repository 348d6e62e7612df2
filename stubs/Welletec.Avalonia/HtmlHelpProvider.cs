// Stand-in for the maker's help provider (Welletec.Avalonia.HtmlHelpProvider): help topics attached to windows and
// controls, opened as "{BaseAddress}{topic}.html" in the system browser.
using System.Diagnostics;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using Welletec.Avalonia.Dialogs;

namespace Welletec.Avalonia;

/// <summary>Показывает разделы справки в формате HTML.</summary>
public class HtmlHelpProvider : AvaloniaObject
{
	/// <summary>Базовый адрес справки (задаётся приложению).</summary>
	public static readonly AttachedProperty<string?> BaseAddressProperty =
		AvaloniaProperty.RegisterAttached<HtmlHelpProvider, AvaloniaObject, string?>("BaseAddress");

	/// <summary>Раздел справки окна или элемента управления.</summary>
	public static readonly AttachedProperty<string?> TopicProperty =
		AvaloniaProperty.RegisterAttached<HtmlHelpProvider, AvaloniaObject, string?>("Topic");

	public static string? GetTopic(AvaloniaObject element) => element.GetValue(TopicProperty);

	public static void SetTopic(AvaloniaObject element, string? value) => element.SetValue(TopicProperty, value);

	/// <summary>
	/// Показывает раздел справки элемента, на котором находится фокус окна, а если его нет — раздел самого окна.
	/// </summary>
	public static async void ShowHelp(Window window)
	{
		ArgumentNullException.ThrowIfNull(window);

		var topic = FindTopic(window.FocusManager?.GetFocusedElement() as Visual, window) ?? GetTopic(window);
		var baseAddress = Application.Current?.GetValue(BaseAddressProperty);
		if (string.IsNullOrEmpty(topic) || string.IsNullOrEmpty(baseAddress))
			return;

		try
		{
			Process.Start(new ProcessStartInfo($"{baseAddress}{topic}.html") { UseShellExecute = true })?.Dispose();
		}
		catch (Exception ex)
		{
			await MessageDialog.ShowException(window, window.Title ?? string.Empty, ex);
		}
	}

	private static string? FindTopic(Visual? visual, Window window)
	{
		for (; visual != null && visual != window; visual = visual.GetVisualParent())
		{
			if (GetTopic(visual) is { Length: > 0 } topic)
				return topic;
		}

		return null;
	}

	static HtmlHelpProvider()
	{
		InputElement.KeyDownEvent.AddClassHandler<Window>((window, args) =>
		{
			if (args.Key != Key.F1 || args.KeyModifiers != KeyModifiers.None || args.Handled)
				return;

			args.Handled = true;
			ShowHelp(window);
		});
	}
}
