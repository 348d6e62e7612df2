/*
 * View model that holds a data table together with the execution context it was created with.
 */
using Welletec.Calculations.Web;

namespace Welletec.Calculations.UI
{
    internal class DataTableViewModel : StatefulViewModelBase
    {
        private readonly ExecutionContext _Context;
        private readonly DataTable _DataSource;

        public DataTableViewModel(DataTable dataSource, ExecutionContext context)
        {
            _DataSource = dataSource;
            _Context = context;
        }
    }
}
