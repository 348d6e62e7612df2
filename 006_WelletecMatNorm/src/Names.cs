/*
 * Defines string constants that name stored objects and their attributes, grouped by region into
 * simple-object groups and document groups. The document calc-variant region repeats the
 * calculation, parameter, requirement and table groups of the simple-object regions with identical
 * string values, so the two naming sets stay in step only if both are edited together. Because
 * these are const fields, C# copies each value into every assembly that uses it, so changing a
 * value requires rebuilding those assemblies as well.
 */
namespace Welletec.MatNorm
{
    /// <summary>
    /// Класс, содержащий строковые константы имён объектов и атрибутов.
    /// </summary>
    public static class Names
    {

        #region SimpleObject: Расчёт материала
        public const string SIMPLEOBJECT_CALCULATION = "Calculation";
        /// <summary>
        /// Values such as "Name" and "Value" recur in many regions, so a constant identifies an
        /// attribute only together with the object-name constant of its own region.
        /// </summary>
        public const string SIMPLEOBJECT_CALCULATION_NAME = "Name";
        public const string SIMPLEOBJECT_CALCULATION_PATH = "InheritancePath";
        #endregion

        #region SimpleObject: Параметр расчёта материала
        /// <summary>
        /// Each of this region's fifteen attribute values matches one DOCUMENT_CALCPARAMETER_*
        /// value from the calc-variant region one-to-one.
        /// </summary>
        public const string SIMPLEOBJECT_CALCPARAMETER = "CalcParameter";
        public const string SIMPLEOBJECT_CALCPARAMETER_NAME = "Name";
        public const string SIMPLEOBJECT_CALCPARAMETER_KOD = "Designation";
        public const string SIMPLEOBJECT_CALCPARAMETER_DESCRIPTION = "Description";
        public const string SIMPLEOBJECT_CALCPARAMETER_TYPEID = "TypeId";
        public const string SIMPLEOBJECT_CALCPARAMETER_ORDERSTEP = "OrderStep";
        public const string SIMPLEOBJECT_CALCPARAMETER_VALUETYPEID = "ValueTypeId";
        public const string SIMPLEOBJECT_CALCPARAMETER_VALUESOURCE = "ValueSource";
        /// <summary>
        /// The stored value and its unit id and unit designation form a triple that the User*
        /// attributes below repeat for a user-entered value.
        /// </summary>
        public const string SIMPLEOBJECT_CALCPARAMETER_VALUE = "Value";
        public const string SIMPLEOBJECT_CALCPARAMETER_MUNITID = "MUnitId";
        public const string SIMPLEOBJECT_CALCPARAMETER_MUNITDES = "MUnitDesignation";
        public const string SIMPLEOBJECT_CALCPARAMETER_USERVALUE = "UserValue";
        public const string SIMPLEOBJECT_CALCPARAMETER_USERMUNITID = "UserMUnitId";
        public const string SIMPLEOBJECT_CALCPARAMETER_USERMUNITDES = "UserMUnitDesignation";
        public const string SIMPLEOBJECT_CALCPARAMETER_VISIBLE = "Visible";
        /// <summary>
        /// The value here is "IsReadOnly", while DOCUMENT_ATTRIBUTE_READONLY is "ReadOnly", so the
        /// two read-only constants cannot be swapped for each other.
        /// </summary>
        public const string SIMPLEOBJECT_CALCPARAMETER_READONLY = "IsReadOnly";
        #endregion

        #region SimpleObject: Ограничение (требование)
        /// <summary>
        /// A requirement carries only a name and a value, the same two strings as
        /// DOCUMENT_CALCREQUIREMENT_NAME and DOCUMENT_CALCREQUIREMENT_VALUE.
        /// </summary>
        public const string SIMPLEOBJECT_CALCREQUIREMENT = "CalcRequirement";
        public const string SIMPLEOBJECT_CALCREQUIREMENT_NAME = "Name";
        public const string SIMPLEOBJECT_CALCREQUIREMENT_VALUE = "Value";
        #endregion

        #region SimpleObject: Таблица расчёта материала
        /// <summary>
        /// This table group, with its content and three unit attributes, is repeated unchanged as
        /// the DOCUMENT_CALCSTABLE_* constants.
        /// </summary>
        public const string SIMPLEOBJECT_CALCSTABLE = "CalcsTable";
        public const string SIMPLEOBJECT_CALCSTABLE_NAME = "Name";
        public const string SIMPLEOBJECT_CALCSTABLE_DATA = "Data";
        public const string SIMPLEOBJECT_CALCSTABLE_CONTENT = "Content";
        public const string SIMPLEOBJECT_CALCSTABLE_MUNITID = "MUnitId";
        public const string SIMPLEOBJECT_CALCSTABLE_MUNITDES = "MUnitDesignation";
        public const string SIMPLEOBJECT_CALCSTABLE_MUNITNAME = "MUnitName";
        #endregion

        #region Document: Документ расчёта материала (march.ndl v.2+)
        /// <summary>
        /// The document kind has two class names, one with an MN prefix and one with a Calcs
        /// prefix; the attribute, event handler and calc variant regions below follow the same
        /// pairing.
        /// </summary>
        public const string DOCUMENT_MNCLASS = "MNDocument";
        public const string DOCUMENT_CLASS = "CalcsDocument";
        public const string DOCUMENT_VERSION = "Version";
        #endregion

        #region Document: Расчётный внешний параметр
        /// <summary>
        /// Unlike the three regions after it, the external parameter has only a Calcs-prefixed
        /// class name and no MN-prefixed one.
        /// </summary>
        public const string DOCUMENT_EXTERNALPARAMETER = "CalcsExternalParameter";
        public const string DOCUMENT_EXTERNALPARAMETER_KOD = "Designation";
        public const string DOCUMENT_EXTERNALPARAMETER_VALUE = "Value";
        #endregion

        #region Document: Расчётный атрибут (MNAttribute)
        public const string DOCUMENT_MNATTRIBUTE = "MNAttribute";
        public const string DOCUMENT_ATTRIBUTE = "CalcsAttribute";
        public const string DOCUMENT_ATTRIBUTE_NAME = "Name";
        public const string DOCUMENT_ATTRIBUTE_VALUE = "Value";
        /// <summary>
        /// The value here is "ReadOnly", unlike the "IsReadOnly" value used by both CalcParameter
        /// groups, so reading a parameter's flag through this constant would name a different
        /// attribute.
        /// </summary>
        public const string DOCUMENT_ATTRIBUTE_READONLY = "ReadOnly";
        public const string DOCUMENT_ATTRIBUTE_VISIBLE = "Visible";
        #endregion

        #region Document: Обработчик событий (MNEventHandler)
        public const string DOCUMENT_MNEVENTHANDLER = "MNEventHandler";
        public const string DOCUMENT_EVENTHANDLER = "CalcsEventHandler";
        /// <summary>
        /// An event handler is described by two attributes, the event and the script string.
        /// </summary>
        public const string DOCUMENT_EVENTHANDLER_EVENT = "Event";
        public const string DOCUMENT_EVENTHANDLER_SCRIPT = "Script";
        #endregion

        #region Document: Вариант расчёта (MNCalcVariant)
        public const string DOCUMENT_MNCALCVARIANT = "MNCalcVariant";
        public const string DOCUMENT_CALCVARIANT = "CalcsCalcVariant";
        public const string DOCUMENT_CALCVARIANT_NAME = "Name";
        public const string DOCUMENT_CALCVARIANT_DEFAULT = "IsDefault";
        /// <summary>
        /// Besides its name and default flag, a calc variant has an attribute for calculation
        /// errors; the constants after it name the objects that the variant region also declares.
        /// </summary>
        public const string DOCUMENT_CALCVARIANT_ERRORS = "CalculationErrors";
        /// <summary>
        /// From here to the end of the class, each constant has the same value as the
        /// SIMPLEOBJECT_* constant with the matching suffix; for example,
        /// DOCUMENT_CALCPARAMETER_USERMUNITDES and SIMPLEOBJECT_CALCPARAMETER_USERMUNITDES are both
        /// "UserMUnitDesignation".
        /// </summary>
        public const string DOCUMENT_CALCULATION = "Calculation";
        public const string DOCUMENT_CALCULATION_NAME = "Name";
        public const string DOCUMENT_CALCULATION_PATH = "InheritancePath";
        public const string DOCUMENT_CALCPARAMETER = "CalcParameter";
        public const string DOCUMENT_CALCPARAMETER_NAME = "Name";
        public const string DOCUMENT_CALCPARAMETER_KOD = "Designation";
        public const string DOCUMENT_CALCPARAMETER_DESCRIPTION = "Description";
        public const string DOCUMENT_CALCPARAMETER_TYPEID = "TypeId";
        public const string DOCUMENT_CALCPARAMETER_ORDERSTEP = "OrderStep";
        public const string DOCUMENT_CALCPARAMETER_VALUETYPEID = "ValueTypeId";
        public const string DOCUMENT_CALCPARAMETER_VALUESOURCE = "ValueSource";
        public const string DOCUMENT_CALCPARAMETER_VALUE = "Value";
        public const string DOCUMENT_CALCPARAMETER_MUNITID = "MUnitId";
        public const string DOCUMENT_CALCPARAMETER_MUNITDES = "MUnitDesignation";
        public const string DOCUMENT_CALCPARAMETER_USERVALUE = "UserValue";
        public const string DOCUMENT_CALCPARAMETER_USERMUNITID = "UserMUnitId";
        public const string DOCUMENT_CALCPARAMETER_USERMUNITDES = "UserMUnitDesignation";
        public const string DOCUMENT_CALCPARAMETER_VISIBLE = "Visible";
        public const string DOCUMENT_CALCPARAMETER_READONLY = "IsReadOnly";
        public const string DOCUMENT_CALCREQUIREMENT = "CalcRequirement";
        public const string DOCUMENT_CALCREQUIREMENT_NAME = "Name";
        public const string DOCUMENT_CALCREQUIREMENT_VALUE = "Value";
        public const string DOCUMENT_CALCSTABLE = "CalcsTable";
        public const string DOCUMENT_CALCSTABLE_NAME = "Name";
        public const string DOCUMENT_CALCSTABLE_DATA = "Data";
        public const string DOCUMENT_CALCSTABLE_CONTENT = "Content";
        public const string DOCUMENT_CALCSTABLE_MUNITID = "MUnitId";
        public const string DOCUMENT_CALCSTABLE_MUNITDES = "MUnitDesignation";
        public const string DOCUMENT_CALCSTABLE_MUNITNAME = "MUnitName";
        #endregion
    }
}
