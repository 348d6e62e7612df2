using Welletec.Avalonia;
using Welletec.Calculations.Web;

namespace Welletec.Calculations.UI
{
    internal class BooleanValueRestrictionsViewModel : ValueRestrictionsViewModel<BooleanValueRestrictions>
    {
        private ViewModelBase _LastDataViewModel;

        public BooleanValueRestrictionsViewModel(BooleanValueRestrictions owner) : base(owner)
        {
            AvailableTypes = new AllowableValuesType[]
            {
                AllowableValuesType.Empty,
                AllowableValuesType.Single,
                AllowableValuesType.List
            };
        }

        /// <summary>
        /// Detaches the handler from the last child view model, if any, when this instance is
        /// finalized.
        /// </summary>
        ~BooleanValueRestrictionsViewModel()
        {
            if (_LastDataViewModel != null) _LastDataViewModel.PropertyChanged -= OnDataViewModelPropertyChanged;
        }

        protected override object CreateDataViewModel()
        {
            // Unhooks the previous child view model first so a replaced one no longer raises
            // Data changes for this instance.
            if (_LastDataViewModel != null) _LastDataViewModel.PropertyChanged -= OnDataViewModelPropertyChanged;
            switch (Type)
            {
                case AllowableValuesType.List:
                    _LastDataViewModel = new BoolListRestrictionViewModel(Restrictions.Data as ParameterBoolListRestriction);
                    _LastDataViewModel.PropertyChanged += OnDataViewModelPropertyChanged;
                    return _LastDataViewModel;
                case AllowableValuesType.Single:
                    _LastDataViewModel = new SingleRestrictionViewModel<bool>(Restrictions.Data as ParameterSingleRestriction<bool>);
                    _LastDataViewModel.PropertyChanged += OnDataViewModelPropertyChanged;
                    return _LastDataViewModel;
            }
            // Empty has no child view model, so nothing is hooked and the last one stays
            // unhooked.
            return null;
        }

        protected override AllowableValuesType GetRestrictionType() =>
            Restrictions.Type;

        protected override void SetRestrictionType(AllowableValuesType value) =>
            Restrictions.Type = value;

        private void OnDataViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only "Item" and "Value" changes from the child are passed on, as a change of Data.
            if (e.PropertyName == "Item" || e.PropertyName == "Value") OnPropertyChanged(nameof(Data));
        }
    }
}
