/*
 * Lists the kinds of source a parameter value can come from, each with a Symbol glyph and a
 * display name. ValueSourceDtoJsonConverter compares the JSON "type" number against these values.
 */
using System.ComponentModel;

namespace Welletec.Calculations.Web
{
    public enum ValueSourceType
    {
        [Symbol('\uE235'), DisplayName(typeof(Resources), nameof(Resources.GuideValueSource))]
        Guide = 1,

        [Symbol('\uE238'), DisplayName(typeof(Resources), nameof(Resources.UserValueSource))]
        User = 2,

        [Symbol('\uE318'), DisplayName(typeof(Resources), nameof(Resources.TableValueSource))]
        Table = 3,

        [Symbol('\uE6AA'), DisplayName(typeof(Resources), nameof(Resources.ExpressionValueSource))]
        Expression = 4,

        [Symbol('\uE967'), DisplayName(typeof(Resources), nameof(Resources.CalculationValueSource))]
        Calculation = 5,

        /// <summary>
        /// Uses the same symbol as Calculation, so the two look alike where only the glyph is
        /// shown.
        /// </summary>
        [Symbol('\uE967'), DisplayName(typeof(Resources), nameof(Resources.CalculationsSetValueSource))]
        CalculationsSet = 6
    }
}
