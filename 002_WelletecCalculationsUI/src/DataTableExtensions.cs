using System.Globalization;
using Welletec.Calculations.Web;
using Welletec.Measurements;

namespace Welletec.Calculations.UI
{
    /// <summary>
    /// Provides extension methods for the DataTable class.
    /// </summary>
    static class DataTableExtensions
    {
        /// <summary>
        /// Converts the table to the specified measurements unit.
        /// </summary>
        /// <param name="dataTable">The instance of a Data table.</param>
        /// <param name="measurementsUnit">The measurements unit.</param>
        public static void ConvertFromBasic(this DataTable dataTable, Unit measurementsUnit)
        {
            Convert(dataTable, measurementsUnit, true);
        }

        /// <summary>
        /// Converts the table to the basic measurements unit.
        /// </summary>
        /// <param name="dataTable">The instance of a Data table.</param>
        /// <param name="measurementsUnit">The measurements unit.</param>
        public static void ConvertToBasic(this DataTable dataTable, Unit measurementsUnit)
        {
            Convert(dataTable, measurementsUnit, false);
        }
		
        private static void Convert(DataTable dataTable, Unit measurementsUnit, bool fromBasic)
        {
            // A null or basic unit leaves the table unchanged, because basic values need no
            // conversion.
            if (measurementsUnit is null || measurementsUnit.IsBasic)
                return;
			foreach (var row in dataTable.Rows)
			{
                foreach (var column in dataTable.Columns)
				{
					var cell = dataTable[row.Index, column.Index];

                    // Only cells styled "data" with a number in invariant culture are converted;
                    // headers and text cells keep their value.
                    if (cell.Style is not null && cell.Style.Name == DataTableCellStyle.DATA_NAME && double.TryParse(cell.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
					{
						// The result is written back in invariant culture so that a later parse
						// reads the same number.
						cell.Value = measurementsUnit.Convert(value, fromBasic).ToString(CultureInfo.InvariantCulture);
					}
				}
			}
        }
	}
}
