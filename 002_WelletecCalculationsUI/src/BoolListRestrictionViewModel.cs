/*
 * Shows the two entries of a ParameterBoolListRestriction to the view as bindable values and
 * names, and writes every change straight into the wrapped data. The two values are kept opposite:
 * when one value actually changes, the other is set to its negation.
 */
namespace Welletec.Calculations.UI;

using System;

internal class BoolListRestrictionViewModel : ViewModelBase
{
    private readonly ParameterBoolListRestriction _Data;

    public BoolListRestrictionViewModel(ParameterBoolListRestriction data)
    {
        _Data = data ?? throw new ArgumentNullException(nameof(data));
    }

    public bool FirstItemValue
    {
        get => _Data.FirstItem.Value;
        set
        {
            // Setting this to true sets SecondItemValue to false, which assigns true back here;
            // that inner SetField finds nothing to change, its condition fails and the exchange
            // stops.
            if (SetField(val => _Data.FirstItem.Value = val, _Data.FirstItem.Value, value))
            {
                SecondItemValue = !value;
            }
        }
    }

    public string FirstItemName
    {
        get => _Data.FirstItem.Name;
        set
        {
            SetField(val => _Data.FirstItem.Name = val, _Data.FirstItem.Name, value);
        }
    }

    public bool SecondItemValue
    {
        get => _Data.SecondItem.Value;
        set
        {
            if (SetField(val => _Data.SecondItem.Value = val, _Data.SecondItem.Value, value))
            {
                FirstItemValue = !value;
            }
        }
    }

    public string SecondItemName
    {
        get => _Data.SecondItem.Name;
        set
        {
            SetField(val => _Data.SecondItem.Name = val, _Data.SecondItem.Name, value);
        }
    }
}
