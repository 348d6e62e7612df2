/*
 * Holds a boolean parameter's allowable-values restriction as editable objects and converts it
 * back to a ParameterValueRestriction of strings. The restriction type picks the shape of Data:
 * ParameterSingleRestriction<bool> for Single, ParameterBoolListRestriction for List, and null for
 * any other type. The constructor loads through Update, and ToDataModel writes the same shapes
 * back.
 */
namespace Welletec.Calculations.UI;

using System;

using Welletec.Calculations.UI.DataModels;
using Welletec.Calculations.Web;

/// <summary>
/// Logic class for boolean parameter restrictions logic.
/// </summary>
internal class BooleanValueRestrictions : ParameterValueRestrictions
{
    private AllowableValuesType _Type = AllowableValuesType.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="BooleanValueRestrictions"/> class.
    /// </summary>
    public BooleanValueRestrictions()
    {
        _Type = AllowableValuesType.Empty;
        Data = null;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BooleanValueRestrictions"/> class.
    /// </summary>
    /// <param name="data">The data from which the restrictions will be initialized.</param>
    public BooleanValueRestrictions(ParameterValueRestriction data)
    {
        // _Type must be set before Update, because Update chooses how to read the stored items by
        // this field.
        _Type = data.Type;
        Update(data);
    }

    /// <summary>
    /// Gets current restrictions.
    /// </summary>
    public object? Data { get; private set; }

    /// <inheritdoc/>
    public AllowableValuesType Type
    {
        get => _Type;
        set
        {
            if (_Type == value)
            {
                return;
            }

            _Type = value;

            // A real type change throws away the old Data and starts a default restriction of the
            // new shape, so values entered under the old type are lost. Setting the same type
            // returns early and keeps them. Range has no boolean shape and leaves Data null.
            switch (_Type)
            {
                case AllowableValuesType.Single:
                    Data = new ParameterSingleRestriction<bool>(this);
                    break;
                case AllowableValuesType.List:
                    Data = new ParameterBoolListRestriction(this);
                    break;
                default:
                    Data = null;
                    break;
            }
        }
    }

    /// <inheritdoc/>
    public override ParameterValueRestriction ToDataModel()
    {
        var result = new ParameterValueRestriction
        {
            Type = _Type
        };

        // Data is cast to the shape chosen for _Type, so the two must stay in step. Single gives
        // one item such as "True". List gives two named items, first then second. Any other type
        // gives a result with no items.
        switch (_Type)
        {
            case AllowableValuesType.Single:
                var singleData = (ParameterSingleRestriction<bool>)Data!;
                result.Data.Add(new AllowableValuesItemDto
                {
                    Value = singleData.Value.ToString()
                });
                break;
            case AllowableValuesType.List:
                var enumerabeData = (ParameterBoolListRestriction)Data!;
                result.Data.Add(new AllowableValuesItemDto
                {
                    Value = enumerabeData.FirstItem.Value.ToString(),
                    Name = enumerabeData.FirstItem.Name
                });
                result.Data.Add(new AllowableValuesItemDto
                {
                    Value = enumerabeData.SecondItem.Value.ToString(),
                    Name = enumerabeData.SecondItem.Name
                });
                break;
        }

        return result;
    }

    private void Update(ParameterValueRestriction data)
    {
        switch (_Type)
        {
            case AllowableValuesType.Single:
                // Any count other than one, or text that bool.TryParse rejects, leaves the value
                // false.
                var valueData = false;
                if (data.Data.Count == 1)
                {
                    bool.TryParse(data.Data[0].Value, out valueData);
                }

                Data = new ParameterSingleRestriction<bool>(valueData, this);
                break;
            case AllowableValuesType.List:
                ParameterBoolListRestriction enumerabeData = new(this);
                // Only exactly two stored items are read; otherwise both entries keep the defaults
                // of a new ParameterBoolListRestriction. A name is copied only with a value that
                // parses.
                if (data.Data.Count == 2)
                {
                    if (bool.TryParse(data.Data[0].Value, out bool firstResult))
                    {
                        enumerabeData.FirstItem.Value = firstResult;
                        enumerabeData.FirstItem.Name = data.Data[0].Name;
                    }

                    if (bool.TryParse(data.Data[1].Value, out bool secondtResult))
                    {
                        enumerabeData.SecondItem.Value = secondtResult;
                        enumerabeData.SecondItem.Name = data.Data[1].Name;
                    }
                }

                Data = enumerabeData;
                break;
            default:
                Data = null;
                break;
        }
    }
}
