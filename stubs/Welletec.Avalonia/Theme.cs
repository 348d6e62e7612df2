// Stand-in for the maker's theme (Welletec.Avalonia.Theme): the Fluent theme plus the resource keys, control themes
// and templates that the views name (Theme.axaml).
using Avalonia.Markup.Xaml;
using Avalonia.Styling;

namespace Welletec.Avalonia;

/// <summary>Тема оформления приложения.</summary>
public partial class Theme : Styles
{
	public Theme(IServiceProvider? serviceProvider = null)
	{
		AvaloniaXamlLoader.Load(serviceProvider, this);
	}
}
