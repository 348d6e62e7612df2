/*
 * Code-behind for an Avalonia user control whose content is defined in XAML.
 */
using Avalonia.Controls;

namespace Welletec.Calculations.UI;

public partial class ParameterValueSourceView : UserControl
{
    /// <summary>
    /// InitializeComponent loads the paired markup; without it the control renders empty.
    /// </summary>
    public ParameterValueSourceView() => InitializeComponent();
}
