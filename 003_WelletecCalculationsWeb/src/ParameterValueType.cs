/*
 * Lists the kinds of parameter value, each with a Symbol glyph and a display name, using the
 * explicit values 0, 2 and 9.
 */
using System.ComponentModel;

namespace Welletec.Calculations.Web
{
    public enum ParameterValueType
    {
        [Symbol('\uEBA7'), DisplayName(typeof(Resources), nameof(Resources.Number))]
        Double = 0,
        
        [Symbol('\uE320'), DisplayName(typeof(Resources), nameof(Resources.String))]
        String = 2,
        
        [Symbol('\uEBAB'), DisplayName(typeof(Resources), nameof(Resources.Boolean))]
        Boolean = 9
    }
}
