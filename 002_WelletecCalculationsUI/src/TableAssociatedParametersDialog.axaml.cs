using Welletec.Avalonia.Controls;
using Welletec.Calculations.Web.DataModels;

namespace Welletec.Calculations.UI;

/// <summary>
/// Диалог со списком параметров, значения которых берутся из таблицы.
/// </summary>
internal partial class TableAssociatedParametersDialog : CustomDialog
{
    private List<ParameterDto> _AssociatedParameters = [];

    public TableAssociatedParametersDialog() => InitializeComponent();

    /// <summary>
    /// Параметры, связанные с таблицей, с путями к их расчётам.
    /// </summary>
    public List<ParameterDto> AssociatedParameters
    {
        get => _AssociatedParameters;
        set
        {
            _AssociatedParameters = value;
            _ParametersList.ItemsSource = value.Select(item =>
                $"{item.Designation} — {item.Name} ({string.Join(" / ", item.Path?.Select(calculation => calculation.Name) ?? [])})").ToList();
        }
    }
}
