/*
 * Holds the property names used in the JSON form of a data table, grouped for cells, cell styles,
 * columns and the collections of cells, styles, columns and rows.
 */
namespace Welletec.Calculations.Web
{
    internal static class JsonDataTableNames
    {
        /// <summary>
        /// Keys here are camelCase, for example columnSpan and isMerged. XmlDataTableNames uses
        /// colspan and merged instead, so the two sets cannot be swapped.
        /// </summary>
        public static class Cell
        {
            public const string STORAGE_ROOT = "cell";

            public const string COLSPAN = "columnSpan";
            public const string ID = "id";
            public const string MERGED = "isMerged";
            public const string ROWSPAN = "rowSpan";
            public const string STYLE = "style";
            public const string VALUE = "value";
        }

        public static class CellCollection
        {
            public const string STORAGE_ROOT = "cells";
        }

        /// <summary>
        /// Cell styles have no storage root name here, unlike the XML names.
        /// </summary>
        public static class CellStyle
        {
            public const string BACKGROUND = "background";

            public const string FONTSIZE = "fontSize";
            public const string FONTSTYLE = "fontStyle";
            public const string FONTWEIGHT = "fontWeight";
            public const string FOREGROUND = "foreground";
            public const string NAME = "name";
        }

        public static class CellStyleCollection
        {
            public const string STORAGE_ROOT = "styles";
        }

        /// <summary>
        /// Columns store a weight here, while the XML form stores a width.
        /// </summary>
        public static class Column
        {
            public const string WEIGHT = "weight";
        }

        public static class ColumnCollection
        {
            public const string STORAGE_ROOT = "columns";
        }

        public static class RowCollection
        {
            public const string STORAGE_ROOT = "rows";
        }
    }
}
