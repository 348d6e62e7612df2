/*
 * Converts between a DataTableDto and XML, reading from and writing back into the one XDocument
 * given to the constructor. Read checks the root name, then fills styles, columns, rows and cells
 * in that order. Columns and rows are accepted either inside a collection element or directly
 * under the root. Write clears the root and emits only the collection layout, so a table read in
 * the flat layout is saved in the nested one. Cells travel as a list of lists parallel to the rows
 * list: the cell list at index i belongs to row i, both when reading and when writing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Welletec.Calculations.Web.DataModels;

namespace Welletec.Calculations.Web
{
    /// <summary>
    /// Класс, описывающий читателя или писателя данных в формат DataTableDto в формате xml
    /// </summary>
    internal class XmlDataTableReaderWriter : IDataTableReaderWriter
    {
        /// <summary>
        /// Документ, содержащий данные в формате, из которого или в который происходит чтение или запись
        /// </summary>
        private readonly XDocument _Document;

        /// <summary>
        /// Инициализирует новый экземпляр класса чтения и записи ктаблице, содержащейся в XML-формате
        /// </summary>
        /// <param name="document">Документ с таблицей</param>
        public XmlDataTableReaderWriter(XDocument document)
        {
            // Only a missing root is rejected here; the root's name is checked later by Read, so
            // Write can still take over a document whose root has any name.
            if (document.Root == null)
                throw new ArgumentException(Resources.Table_DataIsNotTableRepresentation);
            _Document = document;
        }

        /// <summary>
        /// Прочитать объект данных из документа
        /// </summary>
        public DataTableDto Read()
        {
            // The constructor has already rejected a document without a root, so Root is taken as
            // non-null here.
            XElement root = _Document.Root!;

            // A wrong root name raises FormatException, whereas a missing root raised
            // ArgumentException in the constructor.
            if (root.Name != XmlDataTableNames.STORAGE_ROOT)
                throw new FormatException(Resources.Table_DataIsNotTableRepresentation);

            var data = new DataTableDto();

            // Styles are replaced only when the collection element exists; otherwise data.Styles
            // keeps whatever the new DataTableDto starts with.
            var element = root.Element(XmlDataTableNames.CellStyleCollection.STORAGE_ROOT);
            if (element != null)
                data.Styles = ReadStylesCollection(element);
            // When there is no column collection element, Column elements lying directly under the
            // root are appended one by one to the Columns list the new DataTableDto already holds.
            element = root.Element(XmlDataTableNames.ColumnCollection.STORAGE_ROOT);
            if (element != null)
                data.Columns = ReadColumnsCollection(element);
            else
                foreach (XElement elem in root.Elements(XmlDataTableNames.Column.STORAGE_ROOT))
                    data.Columns.Add(ReadColumn(elem));

            element = root.Element(XmlDataTableNames.RowCollection.STORAGE_ROOT);
            // In the nested layout the same collection element feeds both rows and cells, so there
            // is one cell list for each Row element, in the same order.
            if (element != null)
            {
                data.Rows = ReadRowsCollection(element);
                data.Cells = ReadCells(element);
            }
            else
            {
                // The flat-layout rows are materialized once so the same elements are walked for
                // rows and again for cells, keeping both lists index-aligned.
                var rows = root.Elements(XmlDataTableNames.Row.STORAGE_ROOT).ToList();
                foreach (XElement row in rows)
                {
                    data.Rows.Add(ReadRow(row));
                }
                data.Cells = ReadCells(rows);
            }

            return data;
        }

        /// <summary>
        /// Запись объекта данных в документ и формат
        /// </summary>
        /// <param name="data">Таблица в объектном представлении</param>
        public void Write(DataTableDto data)
        {
            XElement root = _Document.Root!;
            // RemoveAll drops every child node and attribute of the root before it is renamed, so
            // nothing from the previous content survives a Write.
            root.RemoveAll();
            root.Name = XmlDataTableNames.STORAGE_ROOT;

            root.Add(WriteStylesCollection(data.Styles));
            root.Add(WriteColumnsCollection(data.Columns));
            root.Add(WriteRowsCollection(data.Rows, data.Cells));
        }

        /// <summary>
        /// Прочитать коллекцию стилей ячеек
        /// </summary>
        private List<DataTableCellStyleDto> ReadStylesCollection(XElement data) =>
            data.Elements(XmlDataTableNames.CellStyle.STORAGE_ROOT).Select(ReadStyle).ToList();

        /// <summary>
        /// Прочитать стиль ячейки
        /// </summary>
        private DataTableCellStyleDto ReadStyle(XElement data)
        {
            var style = new DataTableCellStyleDto();

            var attribute = data.Attribute(XmlDataTableNames.CellStyle.NAME);
            if (attribute != null)
                style.Name = attribute.Value;

            var element = data.Element(XmlDataTableNames.CellStyle.BACKGROUND);
            if (element != null)
                style.Background = element.Value;
            element = data.Element(XmlDataTableNames.CellStyle.FOREGROUND);
            if (element != null)
                style.Foreground = element.Value;

            element = data.Element(XmlDataTableNames.CellStyle.FONTSIZE);
            // The invariant culture matches WriteStyle, so "12.5" reads back as 12.5 regardless of
            // the thread culture.
            if (element != null)
                style.FontSize = double.Parse(element.Value, NumberFormatInfo.InvariantInfo);
            element = data.Element(XmlDataTableNames.CellStyle.FONTWEIGHT);
            if (element != null)
                style.FontWeight = element.Value;
            element = data.Element(XmlDataTableNames.CellStyle.FONTSTYLE);
            if (element != null)
                style.FontStyle = element.Value;

            return style;
        }

        /// <summary>
        /// Прочитать коллекцию столбцов
        /// </summary>
        private List<DataTableColumnDto> ReadColumnsCollection(XElement data) =>
            data.Elements(XmlDataTableNames.Column.STORAGE_ROOT).Select(ReadColumn).ToList();

        /// <summary>
        /// Прочитать столбец
        /// </summary>
        private DataTableColumnDto ReadColumn(XElement data)
        {
            var column = new DataTableColumnDto();

            var attribute = data.Attribute(XmlDataTableNames.Column.WIDTH);
            // A width that is not integer text makes int.Parse throw, which aborts the whole Read.
            if (attribute != null)
                column.Width = int.Parse(attribute.Value);

            return column;
        }

        /// <summary>
        /// Прочитать коллекцию строк
        /// </summary>
        private List<DataTableRowDto> ReadRowsCollection(XElement data) =>
            data.Elements(XmlDataTableNames.Row.STORAGE_ROOT).Select(ReadRow).ToList();

        /// <summary>
        /// Прочитать строку
        /// </summary>
        private DataTableRowDto ReadRow(XElement data)
        {
            // A row carries no data of its own; the Cell children of its element are read
            // separately by ReadCells.
            return new DataTableRowDto();
        }

        /// <summary>
        /// Прочитать ячейки коллекции
        /// </summary>
        private List<List<DataTableCellDto>> ReadCells(XElement data)
        {
            var cells = new List<List<DataTableCellDto>>();
            // Only direct Row children are walked, and each row's Cell children are taken in
            // document order; a row with no cells still adds an empty list, keeping indexes
            // aligned with Rows.
            IEnumerable<XElement> rows = data.Elements(XmlDataTableNames.Row.STORAGE_ROOT);
            foreach (XElement row in rows)
            {
                var cols = new List<DataTableCellDto>();
                IEnumerable<XElement> columns = row.Elements(XmlDataTableNames.Cell.STORAGE_ROOT);
                foreach (XElement col in columns)
                {
                    cols.Add(ReadCell(col));
                }
                cells.Add(cols);
            }

            return cells;
        }

        /// <summary>
        /// Same walk as the overload above, but over the Row elements already collected from the
        /// flat layout under the root.
        /// </summary>
        private List<List<DataTableCellDto>> ReadCells(List<XElement> data)
        {
            var cells = new List<List<DataTableCellDto>>();
            foreach (XElement row in data)
            {
                var cols = new List<DataTableCellDto>();
                IEnumerable<XElement> columns = row.Elements(XmlDataTableNames.Cell.STORAGE_ROOT);
                foreach (XElement col in columns)
                {
                    cols.Add(ReadCell(col));
                }
                cells.Add(cols);
            }

            return cells;
        }

        /// <summary>
        /// Прочитать одну ячейку таблицы
        /// </summary>
        private DataTableCellDto ReadCell(XElement data)
        {
            var cell = new DataTableCellDto();

            var attribute = data.Attribute(XmlDataTableNames.Cell.ID);
            if (attribute != null)
                cell.Id = attribute.Value;

            attribute = data.Attribute(XmlDataTableNames.Cell.STYLE);
            if (attribute != null)
                cell.Style = attribute.Value;

            attribute = data.Attribute(XmlDataTableNames.Cell.ROWSPAN);
            if (attribute != null)
                cell.RowSpan = int.Parse(attribute.Value);

            attribute = data.Attribute(XmlDataTableNames.Cell.COLSPAN);
            if (attribute != null)
                cell.ColumnSpan = int.Parse(attribute.Value);

            attribute = data.Attribute(XmlDataTableNames.Cell.MERGED);
            // bool.Parse accepts "true" or "false" in any letter case and throws on other text.
            if (attribute != null)
                cell.IsMerged = bool.Parse(attribute.Value);

            // XElement.Value concatenates all descendant text, so an empty cell element yields an
            // empty string.
            cell.Value = data.Value;

            return cell;
        }

        /// <summary>
        /// Запись коллекции стилей
        /// </summary>
        private XElement WriteStylesCollection(List<DataTableCellStyleDto> data)
        {
            var elem = new XElement(XmlDataTableNames.CellStyleCollection.STORAGE_ROOT);

            foreach (DataTableCellStyleDto style in data)
            {
                elem.Add(WriteStyle(style));
            }

            return elem;
        }

        /// <summary>
        /// Записать стиль
        /// </summary>
        private XElement WriteStyle(DataTableCellStyleDto data)
        {
            XElement elem = new XElement(XmlDataTableNames.CellStyle.STORAGE_ROOT);

            // A style needs a non-null Name, since XAttribute rejects a null value.
            elem.Add(new XAttribute(XmlDataTableNames.CellStyle.NAME, data.Name));

            // A null property yields an empty element, which ReadStyle later reads back as an
            // empty string rather than null.
            elem.Add(new XElement(XmlDataTableNames.CellStyle.BACKGROUND, data.Background));
            elem.Add(new XElement(XmlDataTableNames.CellStyle.FOREGROUND, data.Foreground));
            // Invariant formatting writes 12.5 as "12.5" in every culture, which ReadStyle parses
            // with the same culture.
            elem.Add(new XElement(XmlDataTableNames.CellStyle.FONTSIZE, data.FontSize.ToString(NumberFormatInfo.InvariantInfo)));
            elem.Add(new XElement(XmlDataTableNames.CellStyle.FONTWEIGHT, data.FontWeight));
            elem.Add(new XElement(XmlDataTableNames.CellStyle.FONTSTYLE, data.FontStyle));

            return elem;
        }

        /// <summary>
        /// Записать коллекцию столбцов
        /// </summary>
        private XElement WriteColumnsCollection(List<DataTableColumnDto> data)
        {
            var elem = new XElement(XmlDataTableNames.ColumnCollection.STORAGE_ROOT);

            foreach (DataTableColumnDto column in data)
            {
                elem.Add(WriteColumn(column));
            }

            return elem;
        }

        /// <summary>
        /// Записать столбец
        /// </summary>
        private XElement WriteColumn(DataTableColumnDto data)
        {
            XElement elem = new XElement(XmlDataTableNames.Column.STORAGE_ROOT);

            // The width attribute is always written, even when it is zero.
            elem.Add(
                new XAttribute(XmlDataTableNames.Column.WIDTH,
                data.Width.ToString(NumberFormatInfo.InvariantInfo)));

            return elem;
        }

        /// <summary>
        /// Записать коллекцию строк
        /// </summary>
        private XElement WriteRowsCollection(List<DataTableRowDto> data, List<List<DataTableCellDto>> cells)
        {
            var elem = new XElement(XmlDataTableNames.RowCollection.STORAGE_ROOT);

            // count indexes cells in step with rows: cells must hold at least as many lists as
            // there are rows, or cells[count] throws, and any extra cell lists are not written.
            int count = 0;
            foreach (DataTableRowDto row in data)
            {
                var xRow = WriteRow(row);

                foreach (DataTableCellDto cell in cells[count])
                {
                    xRow.Add(WriteCell(cell));
                }

                elem.Add(xRow);

                count++;
            }

            return elem;
        }

        /// <summary>
        /// Записать строку
        /// </summary>
        private XElement WriteRow(DataTableRowDto data) =>
            new XElement(XmlDataTableNames.Row.STORAGE_ROOT);

        /// <summary>
        /// Записать ячейку
        /// </summary>
        private XElement WriteCell(DataTableCellDto data)
        {
            XElement elem = new XElement(XmlDataTableNames.Cell.STORAGE_ROOT);

            // Only values that differ from the defaults become attributes: Id and Style when
            // non-empty, spans above 1, and IsMerged when true. When an attribute is absent,
            // ReadCell leaves the property at its initial value, so a span of 1 is not stored and
            // is not set again on reading.
            if (!String.IsNullOrEmpty(data.Id))
                elem.Add(new XAttribute(XmlDataTableNames.Cell.ID, data.Id));

            if (!String.IsNullOrEmpty(data.Style))
                elem.Add(new XAttribute(XmlDataTableNames.Cell.STYLE, data.Style));

            if (data.ColumnSpan > 1)
                elem.Add(new XAttribute(XmlDataTableNames.Cell.COLSPAN, data.ColumnSpan));

            if (data.RowSpan > 1)
                elem.Add(new XAttribute(XmlDataTableNames.Cell.ROWSPAN, data.RowSpan));

            if (data.IsMerged)
                elem.Add(new XAttribute(XmlDataTableNames.Cell.MERGED, "true"));

            // Setting Value replaces the element's content with a single text node, which ReadCell
            // recovers through data.Value.
            elem.Value = data.Value;

            return elem;
        }
    }
}
