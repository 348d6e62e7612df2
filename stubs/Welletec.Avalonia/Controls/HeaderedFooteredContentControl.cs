// Stand-in for the maker's labelled field (Welletec.Avalonia.Controls.HeaderedFooteredContentControl): a header (label)
// in a column shared by the fields of a Grid.IsSharedSizeScope, then the content (the theme draws it).
using Avalonia.Controls.Primitives;

namespace Welletec.Avalonia.Controls;

/// <summary>Элемент управления с заголовком слева от содержимого.</summary>
public class HeaderedFooteredContentControl : HeaderedContentControl
{
	protected override Type StyleKeyOverride => typeof(HeaderedFooteredContentControl);
}
