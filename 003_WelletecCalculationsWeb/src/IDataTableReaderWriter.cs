/*
 * Contract for loading a DataTableDto and for saving one back.
 */
using Welletec.Calculations.Web.DataModels;

namespace Welletec.Calculations.Web
{
    interface IDataTableReaderWriter
    {
        DataTableDto Read();

        void Write(DataTableDto data);
    }
}
