namespace Welletec.Calculations.Web {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public static class Resources {
        private static global::System.Resources.ResourceManager _ResourceManager;

        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(_ResourceManager, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(typeof(Resources));
                    _ResourceManager = temp;
                }
                return _ResourceManager;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calculations.
        /// </summary>
        public static string CalculationsDirectory {
            get {
                return GetString("CalculationsDirectory", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Parameter &#39;{0}&#39; not found in calculation &#39;{1}&#39;..
        /// </summary>
        public static string CalculationParameterNotFound {
            get {
                return GetString("CalculationParameterNotFound", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calculation &#39;{0}&#39; not found in library..
        /// </summary>
        public static string CalculationNotFound {
            get {
                return GetString("CalculationNotFound", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Requirement &#39;{0}&#39; not found in library..
        /// </summary>
        public static string RequirementNotFound {
            get {
                return GetString("RequirementNotFound", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Table &#39;{0}&#39; not found in library..
        /// </summary>
        public static string TableNotFound {
            get {
                return GetString("TableNotFound", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data is not represented by Cell..
        /// </summary>
        public static string Table_DataIsNotCellRepresentation {
            get {
                return GetString("Table_DataIsNotCellRepresentation", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data is not represented by Column..
        /// </summary>
        public static string Table_DataIsNotColumnRepresentation {
            get {
                return GetString("Table_DataIsNotColumnRepresentation", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data is not represented by Columns collection..
        /// </summary>
        public static string Table_DataIsNotColumnsCollectionRepresentation {
            get {
                return GetString("Table_DataIsNotColumnsCollectionRepresentation", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data is not represented by Row..
        /// </summary>
        public static string Table_DataIsNotRowRepresentation {
            get {
                return GetString("Table_DataIsNotRowRepresentation", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data is not represented by Rows collection..
        /// </summary>
        public static string Table_DataIsNotRowsCollectionRepresentation {
            get {
                return GetString("Table_DataIsNotRowsCollectionRepresentation", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data is not represented by Style..
        /// </summary>
        public static string Table_DataIsNotStyleRepresentation {
            get {
                return GetString("Table_DataIsNotStyleRepresentation", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data is not represented by Styles collection..
        /// </summary>
        public static string Table_DataIsNotStylesCollectionRepresentation {
            get {
                return GetString("Table_DataIsNotStylesCollectionRepresentation", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data is not represented by Table..
        /// </summary>
        public static string Table_DataIsNotTableRepresentation {
            get {
                return GetString("Table_DataIsNotTableRepresentation", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Style name &#39;{0}&#39; containes invalid characters..
        /// </summary>
        public static string Table_StyleNameContainsInvalidCharacters {
            get {
                return GetString("Table_StyleNameContainsInvalidCharacters", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Style name could not be empty..
        /// </summary>
        public static string Table_StyleNameEmpty {
            get {
                return GetString("Table_StyleNameEmpty", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not enough cells in row..
        /// </summary>
        public static string Table_ToFewCellsInRow {
            get {
                return GetString("Table_ToFewCellsInRow", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Too many cells in row..
        /// </summary>
        public static string Table_ToManyCellsInRow {
            get {
                return GetString("Table_ToManyCellsInRow", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Number.
        /// </summary>
        public static string Number {
            get {
                return GetString("Number", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to String.
        /// </summary>
        public static string String {
            get {
                return GetString("String", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Boolean.
        /// </summary>
        public static string Boolean {
            get {
                return GetString("Boolean", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Empty.
        /// </summary>
        public static string Empty {
            get {
                return GetString("Empty", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Guide.
        /// </summary>
        public static string GuideValueSource {
            get {
                return GetString("GuideValueSource", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Table.
        /// </summary>
        public static string TableValueSource {
            get {
                return GetString("TableValueSource", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Expression.
        /// </summary>
        public static string ExpressionValueSource {
            get {
                return GetString("ExpressionValueSource", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User value.
        /// </summary>
        public static string UserValueSource {
            get {
                return GetString("UserValueSource", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No restriction.
        /// </summary>
        public static string NoRestriction {
            get {
                return GetString("NoRestriction", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Constant value.
        /// </summary>
        public static string ConstantValue {
            get {
                return GetString("ConstantValue", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range.
        /// </summary>
        public static string ValuesRange {
            get {
                return GetString("ValuesRange", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to List.
        /// </summary>
        public static string ValuesList {
            get {
                return GetString("ValuesList", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calculation.
        /// </summary>
        public static string CalculationValueSource {
            get {
                return GetString("CalculationValueSource", string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calculations set.
        /// </summary>
        public static string CalculationsSetValueSource {
            get {
                return GetString("CalculationsSetValueSource", string.Empty);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data has errors..
        /// </summary>
        public static string DataHasErrors {
            get {
                return GetString("DataHasErrors", string.Empty);
            }
        }

        private static string GetString(string resourceKey, string defaultValue = null) => ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;
    }
}
