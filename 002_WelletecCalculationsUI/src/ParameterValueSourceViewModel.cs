/*
 * The base view model for a parameter's value source, holding the source record, the owning
 * parameter and the execution context. ParameterViewModel uses it directly for source records that
 * have no specialised subclass.
 */
using Welletec.Calculations.Web;

namespace Welletec.Calculations.UI;

internal class ParameterValueSourceViewModel : StatefulViewModelBase
{
    public ParameterValueSourceViewModel(ValueSourceDto dataSource, ParameterViewModel owner, ExecutionContext executionContext)
    {
        DataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
        Owner = owner ?? throw new ArgumentNullException(nameof(owner));
        ExecutionContext = executionContext;
    }

    public ValueSourceType Type => DataSource.Type;

    /// <summary>
    /// Представление параметра, который владеет этим источником значения.
    /// </summary>
    public ParameterViewModel Owner { get; }

    protected ValueSourceDto DataSource { get; }
    protected ExecutionContext ExecutionContext { get; }
    #region Методы

    public virtual Task InitializeAsync(CancellationToken cancellationToken)
    {
        // The default initialization fetches nothing and only marks the view model ready;
        // subclasses can override it to load data.
        State = ViewModelState.Normal;
        return Task.CompletedTask;
    }

    #endregion // Методы
}
