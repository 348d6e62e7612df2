using Welletec.Avalonia.Controls;
using Welletec.Calculations.Web;
using Welletec.Calculations.Web.DataModels;

namespace Welletec.Calculations.UI;

/// <summary>
/// Диалог выбора ячейки таблицы, значение которой берётся по умолчанию.
/// </summary>
internal partial class SelectTableCellDialog : CustomDialog
{
	private readonly TableDto _Table;

	public SelectTableCellDialog(TableDto table)
	{
		InitializeComponent();
		_Table = table;
		if (!string.IsNullOrEmpty(table.Content))
			_DataTableView.DataTable = DataTableReaderWriter.Read(table.Content);
	}

	/// <summary>
	/// Идентификатор выбранной ячейки.
	/// </summary>
	public string SelectedCellId { get; private set; } = string.Empty;

	/// <summary>
	/// Значение выбранной ячейки в единицах измерения таблицы.
	/// </summary>
	public string SelectedCellValue { get; private set; } = string.Empty;

	protected override bool OnOk()
	{
		var cell = _DataTableView.SelectedCell;
		if (cell is null)
			return false;
		SelectedCellId = cell.Id;
		SelectedCellValue = TableParameterValueSourceViewModel.ConvertValueForDisplay(cell.Value, _Table.MeasurementsUnitId);
		return true;
	}
}
