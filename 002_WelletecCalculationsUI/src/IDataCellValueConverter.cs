namespace Welletec.Calculations.UI;

/// <summary>
/// Преобразователь значений ячеек таблицы, который <see cref="DataTableView"/> хранит в свойстве
/// <see cref="DataTableView.CellsValuesConverter"/>.
/// </summary>
internal interface IDataCellValueConverter
{
}
