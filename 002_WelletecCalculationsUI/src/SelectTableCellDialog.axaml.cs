using Welletec.Avalonia.Controls;
using Welletec.Calculations.Web;
using Welletec.Calculations.Web.DataModels;

namespace Welletec.Calculations.UI;

/// <summary>
/// Диалог выбора ячейки таблицы, значение которой берётся по умолчанию.
/// </summary>
internal partial class SelectTableCellDialog : CustomDialog
{
	public SelectTableCellDialog(TableDto table)
	{
		InitializeComponent();
		if (!string.IsNullOrEmpty(table.Content))
		{
			// Shown in the table's unit, as the tables section shows it.
			var dataTable = DataTableReaderWriter.Read(table.Content);
			dataTable.ConvertFromBasic(TableContentViewModel.GetMeasurementUnit(table.MeasurementsUnitId));
			_DataTableView.DataTable = dataTable;
		}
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
		SelectedCellValue = cell.Value;
		return true;
	}
}
