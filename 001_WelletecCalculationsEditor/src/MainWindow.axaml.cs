/*
 * Code-behind for the editor's main window, whose click handlers each open one dialog. Help is
 * shown through HtmlHelpProvider for this window, while the About, configuration and maintenance
 * dialogs open modally, owned by the application's currently active window, and are awaited.
 */
using Avalonia;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Welletec.Avalonia;
using Welletec.Avalonia.Controls;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.UI;

namespace Welletec.Calculations.Editor;

internal partial class MainWindow : CustomWindow
{
    public MainWindow()
    {
        InitializeComponent();
    }

    private void OnShowHelpClick(object sender, RoutedEventArgs args)
    {
        HtmlHelpProvider.ShowHelp(this);
    }

    /// <summary>
    /// Event handlers are async void, so the dialog's bool result is awaited only to keep the
    /// handler suspended and is then discarded.
    /// </summary>
    private async void OnShowAboutClick(object sender, RoutedEventArgs args)
    {
        await new AboutBoxDialog().ShowDialog<bool>(Application.Current?.GetActiveWindow());
    }

    private async void OnConfigurationsButtonClick(object? sender, RoutedEventArgs e)
    {
        GlobalConfigEditDialog diag = new();
        await diag.ShowDialog<bool>(Application.Current.GetActiveWindow());
    }

    private async void OnMaintenanceButtonClick(object? sender, RoutedEventArgs e)
    {
        MaintenanceDialog diag = new();
        await diag.ShowDialog<bool>(Application.Current.GetActiveWindow());
    }
}
