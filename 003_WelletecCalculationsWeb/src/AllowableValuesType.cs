/*
 * Enumerates the ways a value may be restricted: not at all, to one constant, to a range or to a
 * list, each labelled through a Resources entry.
 */
using System.ComponentModel;

namespace Welletec.Calculations.Web
{
    public enum AllowableValuesType
    {
        [DisplayName(typeof(Resources), nameof(Resources.NoRestriction))]
        Empty = 0,

        [DisplayName(typeof(Resources), nameof(Resources.ConstantValue))]
        Single = 1,

        [DisplayName(typeof(Resources), nameof(Resources.ValuesRange))]
        Range = 2,

        [DisplayName(typeof(Resources), nameof(Resources.ValuesList))]
        List = 3
    }
}
