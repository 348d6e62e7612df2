// Stand-in for the maker's busy indicator (Welletec.Avalonia.Controls.BusyIndicator): a turning arc (the theme draws it).
using Avalonia.Controls.Primitives;

namespace Welletec.Avalonia.Controls;

/// <summary>Индикатор выполнения длительной операции.</summary>
public class BusyIndicator : TemplatedControl
{
}
