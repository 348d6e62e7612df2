/*
 * Edits the allowed values of a parameter that holds doubles. The restriction type picks which
 * data view model CreateDataViewModel builds: single value, range or list. Edits made in that view
 * model are passed on as a change of Data, and only the most recent one stays subscribed.
 */
using Welletec.Avalonia;
using Welletec.Calculations.Web;
using Welletec.Measurements;

namespace Welletec.Calculations.UI
{
    internal class DoubleValueRestrictionsViewModel : ValueRestrictionsViewModel<DoubleValueRestrictions>
    {
        /// <summary>
        /// The view model that is currently subscribed; it is kept so it can be unsubscribed when
        /// it is replaced.
        /// </summary>
        private ViewModelBase? _LastDataViewModel;

        public DoubleValueRestrictionsViewModel(DoubleValueRestrictions owner) : base(owner)
        {
            // Empty is offered as a choice but has no data view model.
            AvailableTypes = new[] { AllowableValuesType.Empty, AllowableValuesType.Single, AllowableValuesType.Range, AllowableValuesType.List };
        }

        ~DoubleValueRestrictionsViewModel()
        {
            if (_LastDataViewModel is not null)
                _LastDataViewModel.PropertyChanged -= OnDataViewModelPropertyChanged;
        }

        public Unit? MeasurementsUnit
        {
            // Reads null while no restrictions object is attached, and the setter then does
            // nothing.
            get => Restrictions?.MeasurementsUnit;
            set
            {
                if (Restrictions is not null)
                    SetField(e => Restrictions.MeasurementsUnit = e, Restrictions.MeasurementsUnit, value);
            }
        }

        protected override object? CreateDataViewModel()
        {
            // Unsubscribing the old view model first stops a replaced view model from still
            // raising Data changes.
            if (_LastDataViewModel is not null)
                _LastDataViewModel.PropertyChanged -= OnDataViewModelPropertyChanged;

            // The as-casts give null when Data does not match the chosen type. The Empty type, and
            // any other value, gives null, and no handler is attached.
            return Type switch
            {
                AllowableValuesType.Single => (_LastDataViewModel = new SingleRestrictionViewModel<double>(Restrictions.Data as ParameterSingleRestriction<double>)).Do(it => it.PropertyChanged += OnDataViewModelPropertyChanged),
                AllowableValuesType.Range => (_LastDataViewModel = new RangeRestrictionViewModel<double>(Restrictions.Data as ParameterRangeRestriction<double>)).Do(it => it.PropertyChanged += OnDataViewModelPropertyChanged),
                AllowableValuesType.List => (_LastDataViewModel = new EnumerableRestrictionViewModel<double>(Restrictions.Data as ParameterEnumerableRestriction<double>)).Do(it => it.PropertyChanged += OnDataViewModelPropertyChanged),
                _ => null,
            };
        }

        protected override AllowableValuesType GetRestrictionType() => Restrictions.Type;

        protected override void SetRestrictionType(AllowableValuesType value) => Restrictions.Type = value;

        private void OnDataViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only value edits (Min, Max, Item, Value) are passed on as a Data change; other
            // properties of the data view model are ignored.
            if (e.PropertyName == "Min" || e.PropertyName == "Max" || e.PropertyName == "Item" || e.PropertyName == "Value")
                OnPropertyChanged(nameof(Data));
        }
    }
}
