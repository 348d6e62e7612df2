/*
 * Holds a string parameter's allowable-values restriction in an editable form and converts it back
 * into a ParameterValueRestriction. The value of Type decides what Data holds: a
 * ParameterSingleRestriction<string> for Single, a ParameterEnumerableRestriction<string> for
 * List, and null for any other type. The constructor fills Data from the incoming items. A later
 * change of Type replaces Data with a new restriction built only from this owner, so the old
 * values are dropped.
 */
using Welletec.Calculations.UI.DataModels;
using Welletec.Calculations.Web;

namespace Welletec.Calculations.UI;

internal class StringValueRestrictions : ParameterValueRestrictions
{
    private AllowableValuesType _Type;

    public StringValueRestrictions(ParameterValueRestriction data)
    {
        // The field is set directly, not through the property, so the setter does not build an
        // empty Data before Update fills it from the incoming items.
        _Type = data.Type;
        Update(data);
    }

    public object? Data { get; private set; }

    public AllowableValuesType Type
    {
        get => _Type;
        set
        {
            // Setting the same type keeps the existing Data and its values.
            if (_Type == value) return;

            _Type = value;

            switch (_Type)
            {
                case AllowableValuesType.Single:
                    Data = new ParameterSingleRestriction<string>(this);
                    break;
                case AllowableValuesType.List:
                    Data = new ParameterEnumerableRestriction<string>(this);
                    break;
                default:
                    Data = null;
                    break;
            }
        }
    }

    public override ParameterValueRestriction ToDataModel()
    {
        ParameterValueRestriction result = new()
        {
            Type = _Type,
        };

        // Any type other than Single or List produces a result with no items.
        switch (_Type)
        {
            case AllowableValuesType.Single:

                // This cast depends on Data matching _Type, which both the setter and Update keep
                // true.
                var data = (ParameterSingleRestriction<string>)Data!;
                result.Data.Add(new AllowableValuesItemDto { Value = data.Value, });
                break;

            case AllowableValuesType.List:
                var values = (ParameterEnumerableRestriction<string>)Data!;
                result.Data.AddRange(values.Select(item => new AllowableValuesItemDto { Value = item, }));
                break;
        }

        return result;
    }

    private void Update(ParameterValueRestriction data)
    {
        switch (_Type)
        {
            case AllowableValuesType.Single:
                // Single expects exactly one item: with zero or two items, the value starts as an
                // empty string.
                var initialValue = data.Data.Count == 1 ? data.Data[0].Value : string.Empty;
                Data = new ParameterSingleRestriction<string>(initialValue, this);
                break;

            case AllowableValuesType.List:
                var initialValues = new List<string>();
                initialValues.AddRange(data.Data.Select(item => item.Value));
                Data = new ParameterEnumerableRestriction<string>(initialValues, this);
                break;

            default:
                Data = null;
                break;
        }
    }
}
