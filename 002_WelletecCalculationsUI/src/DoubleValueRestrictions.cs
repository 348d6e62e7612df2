/*
 * Holds a numeric parameter's allowable-values restriction as editable objects and converts it to
 * and from a ParameterValueRestriction of strings. The type picks the shape of Data: a single
 * value, a min/max range, an ordered list, or null. Numbers pass through MeasurementsUnit in both
 * directions. Update converts them with toBasic true, and ToDataModel converts them with toBasic
 * false. A null or basic unit leaves them unchanged.
 */
namespace Welletec.Calculations.UI;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Welletec.Calculations.UI.DataModels;
using Welletec.Calculations.Web;
using Welletec.Measurements;

/// <summary>
/// Logic class for double parameter restrictions logic.
/// </summary>
internal class DoubleValueRestrictions : ParameterValueRestrictions
{
    private AllowableValuesType _Type = AllowableValuesType.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="DoubleValueRestrictions"/> class.
    /// </summary>
    public DoubleValueRestrictions()
    {
        _Type = AllowableValuesType.Empty;
        MeasurementsUnit = null;
        Data = null;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DoubleValueRestrictions"/> class.
    /// </summary>
    /// <param name="data">The data from which the restrictions will be initialized.</param>
    /// <param name="measurementsUnit">The measurements unit to convert parameter values.</param>
    public DoubleValueRestrictions(ParameterValueRestriction data, Unit measurementsUnit)
    {
        _Type = data.Type;
        // MeasurementsUnit is assigned before Update, because the conversions in Update read it.
        MeasurementsUnit = measurementsUnit;
        Update(data);
    }

    /// <summary>
    /// Gets current restrictions.
    /// </summary>
    public object? Data { get; private set; }

    /// <summary>
    /// Gets or sets the measurements unit to convert parameter values.
    /// </summary>
    public Unit? MeasurementsUnit { get; set; }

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

            // As in the boolean version, a real type change replaces Data with a default
            // restriction of the new shape and drops earlier values.
            switch (_Type)
            {
                case AllowableValuesType.Single:
                    Data = new ParameterSingleRestriction<double>(this);
                    break;
                case AllowableValuesType.Range:
                    Data = new ParameterRangeRestriction<double>(this);
                    break;
                case AllowableValuesType.List:
                    Data = new ParameterEnumerableRestriction<double>(this);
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

        // Numbers are written with the invariant culture, so the decimal separator is always a
        // dot. Range writes Min then Max, List keeps item order, and other types write no items.
        switch (_Type)
        {
            case AllowableValuesType.Single:
                var singleData = (ParameterSingleRestriction<double>)Data!;
                result.Data.Add(new AllowableValuesItemDto
                {
                    Value = ConvertTo(singleData.Value).ToString(CultureInfo.InvariantCulture)
                });
                break;
            case AllowableValuesType.Range:
                var rangeData = (ParameterRangeRestriction<double>)Data!;
                result.Data.Add(new AllowableValuesItemDto
                {
                    Value = ConvertTo(rangeData.Min).ToString(CultureInfo.InvariantCulture)
                });
                result.Data.Add(new AllowableValuesItemDto
                {
                    Value = ConvertTo(rangeData.Max).ToString(CultureInfo.InvariantCulture)
                });
                break;
            case AllowableValuesType.List:
                var enumerabeData = (ParameterEnumerableRestriction<double>)Data!;
                result.Data.AddRange(enumerabeData.Select(item => new AllowableValuesItemDto
                {
                    Value = ConvertTo(item).ToString(CultureInfo.InvariantCulture)
                }));
                break;
        }

        return result;
    }

    private void Update(ParameterValueRestriction data)
    {
        // Same unit test as ConvertTo, but with the opposite toBasic flag.
        double ConvertFromBasic(double sourceValue)
        {
            if (MeasurementsUnit is null || MeasurementsUnit.IsBasic)
            {
                return sourceValue;
            }

            return MeasurementsUnit.Convert(sourceValue, toBasic: true);
        }

        switch (_Type)
        {
            case AllowableValuesType.Single:
                double valueData = 0;
                if (data.Data.Count == 1)
                {
                    // Commas become dots, so "1,5" parses as 1.5 under the invariant culture.
                    // NumberStyles.Float allows a sign, an exponent and surrounding white space,
                    // but no thousands separators. A null or unparseable value leaves 0, and that
                    // 0 is still passed through the conversion.
                    _ = double.TryParse(data.Data[0].Value?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out valueData);
                    valueData = ConvertFromBasic(valueData);
                }

                Data = new ParameterSingleRestriction<double>(valueData, this);
                break;
            case AllowableValuesType.Range:
                (double, double) rangeData = (0d, 0d);
                // Exactly two items are read, as min then max; any other count gives (0, 0). A
                // bound that fails to parse becomes 0.
                if (data.Data.Count == 2)
                {
                    _ = double.TryParse(data.Data[0].Value?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out rangeData.Item1);
                    _ = double.TryParse(data.Data[1].Value?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out rangeData.Item2);
                    rangeData.Item1 = ConvertFromBasic(rangeData.Item1);
                    rangeData.Item2 = ConvertFromBasic(rangeData.Item2);
                }

                Data = new ParameterRangeRestriction<double>(rangeData, this);
                break;
            case AllowableValuesType.List:
                List<double> restrictionData = [];

                // Null or unparseable entries are skipped rather than stored as 0, so the list can
                // be shorter than the stored data.
                foreach (var item in data.Data)
                {
                    if (double.TryParse(item.Value?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                    {
                        restrictionData.Add(ConvertFromBasic(value));
                    }
                }

                Data = new ParameterEnumerableRestriction<double>(restrictionData, this);
                break;
            default:
                Data = null;
                break;
        }
    }

    /// <summary>
    /// Uses the unit current at call time. Changing MeasurementsUnit after loading does not alter
    /// values already in Data, only how they are written out.
    /// </summary>
    private double ConvertTo(double sourceValue)
    {
        if (MeasurementsUnit is null || MeasurementsUnit.IsBasic)
        {
            return sourceValue;
        }

        return MeasurementsUnit.Convert(sourceValue, toBasic: false);
    }
}
