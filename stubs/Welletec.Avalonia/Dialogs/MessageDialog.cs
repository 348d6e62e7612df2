// Stand-in for the maker's message box (Welletec.Avalonia.Dialogs.MessageDialog and its enums): a modal dialog with an
// icon, a message, details and a footer, and the buttons asked for; ShowException shows an exception's messages.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Welletec.Avalonia.Controls;
using Welletec.Avalonia.Extensions;
using Welletec.Common.Web;
using Welletec.Common.Web.Client;
using Welletec.Extensions;

namespace Welletec.Avalonia.Dialogs;

/// <summary>Набор кнопок окна сообщения.</summary>
public enum MessageDialogButton
{
	OK,
	OkCancel,
	YesNo
}

/// <summary>Результат окна сообщения (<see cref="None"/> — окно закрыто без выбора кнопки).</summary>
public enum MessageDialogResult
{
	None,
	OK,
	Cancel,
	Yes,
	No
}

/// <summary>Значок окна сообщения.</summary>
public enum MessageDialogIcon
{
	Question,
	Warning,
	Error
}

/// <summary>Окно сообщения.</summary>
public class MessageDialog : CustomDialog
{
	private MessageDialogResult _Result;

	private MessageDialog(string title, string message, string? details, string? footer, MessageDialogButton button,
		MessageDialogResult defaultResult, MessageDialogIcon icon)
	{
		Title = title;
		Buttons = CustomDialogButtons.None;
		CanResize = false;
		CanMaximize = false;
		Width = 460;
		WindowStartupLocation = WindowStartupLocation.CenterOwner;

		var text = new StackPanel { Spacing = 8, VerticalAlignment = VerticalAlignment.Center };
		text.Children.Add(new SelectableTextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
		if (!string.IsNullOrEmpty(details))
			text.Children.Add(new ScrollViewer
			{
				MaxHeight = 200,
				Content = new SelectableTextBlock { Text = details, TextWrapping = TextWrapping.Wrap, Opacity = 0.75 }
			});
		if (!string.IsNullOrEmpty(footer))
			text.Children.Add(new TextBlock { Text = footer, TextWrapping = TextWrapping.Wrap, FontStyle = FontStyle.Italic });

		var body = new DockPanel();
		body.Children.Add(CreateIcon(icon));
		body.Children.Add(text);

		var buttons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right };
		foreach (var (result, caption) in GetButtons(button))
		{
			var item = new Button { Content = caption, MinWidth = 80, HorizontalContentAlignment = HorizontalAlignment.Center, IsDefault = result == defaultResult };
			item.Click += (_, _) =>
			{
				_Result = result;
				Close(result);
			};
			buttons.Children.Add(item);
			if (result == defaultResult)
			{
				item.Classes.Add("accent");
				Opened += (_, _) => item.Focus();
			}
		}

		var root = new DockPanel();
		DockPanel.SetDock(buttons, Dock.Bottom);
		buttons.Margin = new Thickness(0, 16, 0, 0);
		root.Children.Add(buttons);
		root.Children.Add(body);
		Content = root;
	}

	/// <summary>Показывает сообщение и возвращает выбранную кнопку.</summary>
	public static Task<MessageDialogResult> ShowAsync(Window? owner, string title, string message, string? details,
		MessageDialogButton button, MessageDialogResult defaultResult, MessageDialogIcon icon) =>
		ShowAsync(owner, title, message, details, null, button, defaultResult, icon);

	/// <summary>Показывает сообщение с поясняющим текстом внизу и возвращает выбранную кнопку.</summary>
	public static Task<MessageDialogResult> ShowAsync(Window? owner, string title, string message, string? details, string? footer,
		MessageDialogButton button, MessageDialogResult defaultResult, MessageDialogIcon icon)
	{
		if (!Dispatcher.UIThread.CheckAccess())
			return Dispatcher.UIThread.InvokeAsync(() => ShowAsync(owner, title, message, details, footer, button, defaultResult, icon));

		return new MessageDialog(title, message, details, footer, button, defaultResult, icon).ShowAsync(owner);
	}

	/// <summary>Показывает сообщения исключения.</summary>
	public static Task ShowException(Window? owner, string title, Exception exception) =>
		ShowException(owner, title, null, exception);

	/// <summary>Показывает сообщение об ошибке и сообщения исключения, которое к ней привело.</summary>
	public static Task ShowException(Window? owner, string title, string? message, Exception exception)
	{
		ArgumentNullException.ThrowIfNull(exception);

		var details = new List<string>();
		if (message == null)
		{
			message = exception.Message;
			if (exception.InnerException != null)
				details.Add(exception.InnerException.GetMessage());
		}
		else
			details.Add(exception.GetMessage());

		if (exception is ValidationException { Errors: { } errors })
			details.AddRange(errors.SelectMany(error => error.Value.Select(text => $"{error.Key}: {text}")));
		else if (exception is WebApiClientException { ValidationErrors: { } validationErrors })
			details.AddRange(validationErrors.SelectMany(error => error.Value.Select(text => $"{error.Key}: {text}")));

		return ShowAsync(owner, title, message, string.Join(Environment.NewLine, details.Where(item => item.Length > 0)), null,
			MessageDialogButton.OK, MessageDialogResult.OK, MessageDialogIcon.Error);
	}

	protected override void OnKeyDown(KeyEventArgs e)
	{
		if (e.Key == Key.Escape && !e.Handled)
		{
			e.Handled = true;
			_Result = MessageDialogResult.None;
			Close(MessageDialogResult.None);
			return;
		}

		base.OnKeyDown(e);
	}

	private async Task<MessageDialogResult> ShowAsync(Window? owner)
	{
		owner ??= global::Avalonia.Application.Current.GetActiveWindow();
		if (owner is { IsVisible: true })
			return await ShowDialog<MessageDialogResult>(owner);

		var closed = new TaskCompletionSource<MessageDialogResult>();
		Closed += (_, _) => closed.TrySetResult(_Result);
		WindowStartupLocation = WindowStartupLocation.CenterScreen;
		Show();
		return await closed.Task;
	}

	private static IEnumerable<(MessageDialogResult Result, string Caption)> GetButtons(MessageDialogButton button) => button switch
	{
		MessageDialogButton.OkCancel => [(MessageDialogResult.OK, "OK"), (MessageDialogResult.Cancel, "Отмена")],
		MessageDialogButton.YesNo => [(MessageDialogResult.Yes, global::Welletec.Resources.Yes), (MessageDialogResult.No, global::Welletec.Resources.No)],
		_ => [(MessageDialogResult.OK, "OK")]
	};

	private static Control CreateIcon(MessageDialogIcon icon)
	{
		var (glyph, color) = icon switch
		{
			MessageDialogIcon.Question => ("?", Colors.SteelBlue),
			MessageDialogIcon.Error => ("✕", Colors.Firebrick),
			_ => ("!", Colors.DarkOrange)
		};

		var iconBorder = new Border
		{
			Width = 40,
			Height = 40,
			CornerRadius = new CornerRadius(20),
			Background = new SolidColorBrush(color),
			VerticalAlignment = VerticalAlignment.Top,
			Margin = new Thickness(0, 0, 16, 0),
			Child = new TextBlock
			{
				Text = glyph,
				FontSize = 22,
				FontWeight = FontWeight.Bold,
				Foreground = Brushes.White,
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Center
			}
		};
		DockPanel.SetDock(iconBorder, Dock.Left);
		return iconBorder;
	}
}
