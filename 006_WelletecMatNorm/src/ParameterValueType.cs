using System.Runtime.Serialization;

namespace Welletec.MatNorm
{
    /// <summary>
    /// Тип значения расчётного параметра.
    /// </summary>
    [DataContract(Name = "MnParameterValueType")]
    public enum ParameterValueType
    {
        /// <summary>
        /// The numbers are not consecutive (0, 2, 9) and are part of the DataContract
        /// "MnParameterValueType"; keep them as they are.
        /// </summary>
        Double = 0, 

        String = 2,

        Boolean = 9
    };

    /// <summary>
    /// Тип значения расчётного параметра
    /// (Значения соответствующие значениям в библиотеке new v3)
    /// </summary>
    enum V3ParameterValueType
    {
        /// <summary>
        /// The numbering differs from ParameterValueType (String is 4 here and 2 there), so values
        /// cannot be cast directly between the two enums.
        /// </summary>
        Unknown = 0,
        Number = 1,
        NumbersEnum = 2,
        NumbersRange = 3,
        String = 4,
        StringsEnum = 5,
        Boolean = 6
    }
}
