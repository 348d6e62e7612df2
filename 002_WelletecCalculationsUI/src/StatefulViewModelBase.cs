/*
 * Gives view models a State that starts as Error and is changed only through
 * SetFieldAndUpdateCommands.
 */
namespace Welletec.Calculations.UI;

internal abstract class StatefulViewModelBase : ViewModelBase
{
    private ViewModelState _State = ViewModelState.Error;
    
    /// <summary>Состояние модели представления.</summary>
    public ViewModelState State
    {
        get => _State;
        set => SetFieldAndUpdateCommands(ref _State, value);
    }
}
