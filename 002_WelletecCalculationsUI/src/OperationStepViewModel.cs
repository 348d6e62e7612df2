/*
 * A read-only wrapper over one step of an operation; Update swaps in a newer step record and
 * notifies Name and State.
 */
using Welletec.Data.Manipulation;
using Welletec.Calculations.Web;

namespace Welletec.Calculations.UI;

internal class OperationStepViewModel : ViewModelBase
{
    private OperationStepDto _DataSource;

    public OperationStepViewModel(OperationStepDto dataSource)
    {
        _DataSource = dataSource;
    }

    public string Name => _DataSource.Name;

    public OperationState State => _DataSource.State;

    /// <summary>
    /// The step's result lines are joined with the platform line separator into one text.
    /// </summary>
    public string Result => String.Join(Environment.NewLine, _DataSource.Result);

    public void Update(OperationStepDto dataSource)
    {
        _DataSource = dataSource;
        OnPropertyChanged(nameof(Name));
        OnPropertyChanged(nameof(State));
    }
}
