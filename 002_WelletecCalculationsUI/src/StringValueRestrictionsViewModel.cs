/*
 * Edits the restrictions on a string parameter and offers the Empty, Single and List kinds. For
 * the chosen Type it builds a matching child view model over Restrictions.Data and keeps the last
 * one built. It turns that child's Item and Value changes into a change notification for Data.
 * Before each rebuild, and in the finalizer, the handler is detached from the previous child.
 */
using Welletec.Calculations.Web;

namespace Welletec.Calculations.UI;

/// <summary>Ограничение на значение параметра с типом <see cref="String"/>.</summary>
internal class StringValueRestrictionsViewModel : ValueRestrictionsViewModel<StringValueRestrictions>
{    
    private ViewModelBase? _LastDataViewModel;

    public StringValueRestrictionsViewModel(StringValueRestrictions owner)
        : base(owner)
    {
        // Only these three kinds can be chosen for string parameters.
        AvailableTypes = new[]
        {
            AllowableValuesType.Empty,
            AllowableValuesType.Single,                    
            AllowableValuesType.List,           
        };       		
    }

    ~StringValueRestrictionsViewModel()
    {
        if(_LastDataViewModel is not null)
        {
            _LastDataViewModel.PropertyChanged -= OnDataViewModelPropertyChanged;
        }
    }

    protected override object? CreateDataViewModel()
    {
        // Detaches the old child first, so an earlier editor can no longer raise Data changes
        // here.
        if(_LastDataViewModel is not null)
        {
            _LastDataViewModel.PropertyChanged -= OnDataViewModelPropertyChanged;
        }

        switch(Type)
        {
            case AllowableValuesType.Single:
                // The as-cast gives null when Data holds another restriction type, and that null
                // is passed on to the child view model.
                _LastDataViewModel = new SingleRestrictionViewModel<String>(Restrictions.Data as ParameterSingleRestriction<String>);
                break;
            case AllowableValuesType.List:
                _LastDataViewModel = new EnumerableRestrictionViewModel<String>(Restrictions.Data as ParameterEnumerableRestriction<String>);
                break;
            // Empty, or any other Type, has no editor, so null is returned and no handler is
            // attached.
            default:
                return null;
        }

        _LastDataViewModel.PropertyChanged += OnDataViewModelPropertyChanged;

        return _LastDataViewModel;
    }

    protected override AllowableValuesType GetRestrictionType() => Restrictions.Type;
    protected override void SetRestrictionType(AllowableValuesType value) => Restrictions.Type = value;

    private void OnDataViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only changes to Item and Value are forwarded, as a change to the whole RestrictionsData.
        if(e.PropertyName == "Item" || e.PropertyName == "Value")
        {
            // Editing the Single value raises Value on the child and therefore Data here.
            OnPropertyChanged(nameof(Data));
        }
    }
}
