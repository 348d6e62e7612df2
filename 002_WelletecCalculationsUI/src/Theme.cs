/*
 * Avalonia style collection whose styles come from this class's XAML, loaded when it is
 * constructed.
 */
#pragma warning disable 1591

namespace Welletec.Calculations.UI
{
    using global::Avalonia.Markup.Xaml;
    using IServiceProvider = global::System.IServiceProvider;

    public partial class Theme : global::Avalonia.Styling.Styles
    {
        public Theme(IServiceProvider sp = default)
        {
            // Passes the optional service provider, possibly null, to the XAML loader.
            AvaloniaXamlLoader.Load(sp, this);
        }
    }
}
