// Stand-in for the maker's application extensions (Welletec.Avalonia.Extensions.ApplicationExtensions): the main and
// the active window of a desktop application.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;

namespace Welletec.Avalonia.Extensions;

/// <summary>Методы расширения приложения.</summary>
public static class ApplicationExtensions
{
	/// <summary>Возвращает главное окно приложения.</summary>
	public static Window? GetMainWindow(this Application? application) =>
		(application?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;

	/// <summary>
	/// Возвращает активное окно приложения, а если активного нет — последнее открытое видимое окно или главное окно.
	/// Может вызываться из любого потока.
	/// </summary>
	public static Window? GetActiveWindow(this Application? application)
	{
		if (!Dispatcher.UIThread.CheckAccess())
			return Dispatcher.UIThread.Invoke(() => application.GetActiveWindow());

		if (application?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
			return null;

		return desktop.Windows.FirstOrDefault(window => window.IsActive) ??
			desktop.Windows.LastOrDefault(window => window.IsVisible) ??
			desktop.MainWindow;
	}

	/// <summary>Возвращает окно, в котором находится элемент, а если его нет — активное окно приложения.</summary>
	public static Window? GetActiveWindow(this Visual? visual)
	{
		if (!Dispatcher.UIThread.CheckAccess())
			return Dispatcher.UIThread.Invoke(() => visual.GetActiveWindow());

		return (visual != null ? TopLevel.GetTopLevel(visual) as Window : null) ?? Application.Current.GetActiveWindow();
	}
}
