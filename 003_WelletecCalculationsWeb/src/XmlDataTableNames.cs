/*
 * Holds the element and attribute names used in the XML form of a data table. They cover a table
 * root, collection roots for styles, columns and rows, and single style, column, row and cell
 * entries with their fields.
 */
namespace Welletec.Calculations.Web
{
    internal static class XmlDataTableNames
    { 
        /// <summary>
        /// Only the XML form has a name for the whole table.
        /// </summary>
        public const string STORAGE_ROOT = "table";

        /// <summary>
        /// All names here are lowercase, for example colspan and fontsize. JsonDataTableNames uses
        /// camelCase for the same fields.
        /// </summary>
        public static class Cell
        {
            public const string STORAGE_ROOT = "cell";

            public const string COLSPAN = "colspan";
            public const string ID = "id";
            public const string MERGED = "merged";
            public const string ROWSPAN = "rowspan";
            public const string STYLE = "style";
            public const string VALUE = "value";
        }

        public static class CellStyle
        {
            public const string STORAGE_ROOT = "style";

            public const string BACKGROUND = "background";
      
            public const string FONTSIZE = "fontsize";
            public const string FONTSTYLE = "fontstyle";
            public const string FONTWEIGHT = "fontweight";
            public const string FOREGROUND = "foreground";
            public const string NAME = "name";
        }

        public static class CellStyleCollection
        {
            public const string STORAGE_ROOT = "styles";
        }

        public static class Column
        {
            public const string STORAGE_ROOT = "column";

            /// <summary>
            /// The XML form stores a width for each column, while the JSON form stores a weight.
            /// </summary>
            public const string WIDTH = "width";
        }

        public static class ColumnCollection
        {
            public const string STORAGE_ROOT = "columns";
        }

        public static class Row
        {
            /// <summary>
            /// A row has only an element name, with no fields of its own.
            /// </summary>
            public const string STORAGE_ROOT = "row";
        }

        public static class RowCollection
        {
            public const string STORAGE_ROOT = "rows";
        }
    }
}
