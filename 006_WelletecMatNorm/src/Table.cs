/*
 * Extends a data table with an id, a name and an optional measurement unit, and resolves a text
 * filter to one cell's value. A filter that parses as a 32-digit GUID selects the first cell whose
 * id matches it. Any other filter is split into comma-separated inputs and substituted into
 * "check" formulas. Row checks sit in the last header column and column checks in the last header
 * row. The first row whose check passes, then the first column in that row whose check passes,
 * gives the cell. GetCellCheckIndexes supplies the Input_N numbers each formula uses. ToDto
 * rebuilds the DTO from the table's current state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Welletec.Calculations.Web.DataModels;
using Welletec.Collections;
using Welletec.Extensions;
using Welletec.MatNorm.DataModels;
using Welletec.Measurements;

namespace Welletec.MatNorm
{
    /// <summary>
    /// Таблица.
    /// </summary>
    public class Table : Calculations.Web.DataTable
    {
        internal Table(TableDto data, Calculation calc) : base(data)
        {
            Id = data.Id;
            Name = data.Name;
            // The unit is looked up only when the DTO names one; otherwise it stays null.
            if (!string.IsNullOrEmpty(data.MeasurementsUnitId))
                MeasurementsUnit = UnitsDirectory.Instance.FindUnit(data.MeasurementsUnitId);
            Calculation = calc;
        }
        /// <summary>
        /// Возвращает расчёт, в котором содержится таблица.
        /// </summary>
        public Calculation Calculation { get; }
        /// <summary>
        /// Идентификатор таблицы.
        /// </summary>
        public Guid Id { get; }
        /// <summary>
        /// Наименование таблицы.
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// Единица измерения таблицы.
        /// </summary>
        public Unit MeasurementsUnit { get; }

        /// <summary>
        /// Значение ячейки для фильтра.
        /// </summary>
        /// <param name="filter">Фильтр.</param>
        /// <returns>Значение ячейки или <see cref="string.Empty"/>, если фильтр некорректен.</returns>
        public string GetCellValue(string filter)
        {
            // A null or empty filter yields an empty string rather than an exception.
            if (string.IsNullOrEmpty(filter))
                return string.Empty;
            // Format "N" accepts only 32 hex digits without hyphens. The parsed Guid is not used
            // afterwards: the filter text itself is compared with cell ids, ignoring case, so a
            // cell id stored with hyphens never matches.
            if (Guid.TryParseExact(filter, "N", out Guid id))
            {
                // Every row and column pair is enumerated in row-major order and the first
                // matching cell wins. No match, or a null value, gives an empty string.
                return Rows.SelectMany(row => Columns, (row, column) => this[row.Index, column.Index])
                    .Where(cell => !string.IsNullOrEmpty(cell.Id) && cell.Id.Equals(filter, StringComparison.InvariantCultureIgnoreCase))
                    .Select(cell => cell.Value).FirstOrDefault() ?? string.Empty;
            }
            // Inputs are positional: item i of the split becomes Input_{i+1}. For example, "5,,7"
            // gives Input_1=5 and Input_3=7, while Input_2 is empty and becomes "0".
            var args = filter.Split(',');
            // The spans of the top-left cell give the header depth. RowSpan 2 makes row 1 carry
            // the column checks, and ColumnSpan 3 makes column 2 carry the row checks.
            var first = this[0, 0];
            var rowDepth = first.RowSpan - 1;
            var columnDepth = first.ColumnSpan - 1;
            var columnCheckResults = new Dictionary<int, bool>();
            foreach (var row in Rows)
            {
                // Each row's check cell sits in the last header column. A row whose cell there is
                // not styled "check" is skipped entirely.
                var firstCell = this[row.Index, columnDepth];
                if (firstCell.Style != null && firstCell.Style.Name.Equals("check", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Inputs are replaced one at a time by plain text substitution, the largest number
                    // first, so that Input_1 does not rewrite the prefix of Input_10.
                    var formula = firstCell.Value;
                    foreach (var item in GetCellCheckIndexes(firstCell).OrderByDescending(item => item))
                    {
                        // An Input number beyond the supplied inputs, or one whose input is empty,
                        // is replaced by "0".
                        if (item <= args.Length && !string.IsNullOrEmpty(args[item - 1]))
                            formula = formula.Replace($"Input_{item.ToString(CultureInfo.InvariantCulture)}", args[item - 1]);
                        else
                            formula = formula.Replace($"Input_{item.ToString(CultureInfo.InvariantCulture)}", "0");
                    }
                    // The result starts as true, so an empty formula counts as passing. An
                    // evaluation failure also leaves it true after the error is logged.
                    var result = true;
                    if (!string.IsNullOrEmpty(formula))
                    {
                        try
                        {
                            result = Convert.ToBoolean(new Calculator.Calculator().Evaluate(formula));
                        }
                        catch (Exception e)
                        {
                            Logger.Current.Error($"Не удалось вычислить формулу: {formula}.", e.GetMessage());
                        }
                    }
                    // Only a passing row goes on to the column scan, which runs left to right.
                    if (result)
                    {
                        foreach (var column in Columns)
                        {
                            // Each column's check cell is taken from the last header row.
                            var firstRowCell = this[rowDepth, column.Index];
                            if (firstRowCell.Style != null && firstRowCell.Style.Name.Equals("check", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // A column check is evaluated only the first time the column is
                                // met. columnCheckResults caches the results by column index.
                                if (!columnCheckResults.TryGetValue(column.Index, out bool columnCheckPassed))
                                {
                                    // A column check follows the same default as a row check: an
                                    // empty or failing formula counts as passed.
                                    columnCheckPassed = true;
                                    // The row formula is no longer needed, so the variable is
                                    // reused for the column formula.
                                    formula = firstRowCell.Value;
                                    foreach (var item in GetCellCheckIndexes(firstRowCell).OrderByDescending(item => item))
                                    {
                                        if (item <= args.Length && !string.IsNullOrEmpty(args[item - 1]))
                                            formula = formula.Replace($"Input_{item.ToString(CultureInfo.InvariantCulture)}", args[item - 1]);
                                        else
                                            formula = formula.Replace($"Input_{item.ToString(CultureInfo.InvariantCulture)}", "0");
                                    }
                                    if (!string.IsNullOrEmpty(formula))
                                    {
                                        try
                                        {
                                            columnCheckPassed = Convert.ToBoolean(new Calculator.Calculator().Evaluate(formula));
                                        }
                                        catch (Exception e)
                                        {
                                            Logger.Current.Error($"Не удалось вычислить формулу: {formula}.", e.GetMessage());
                                        }
                                    }
                                    // The cached result, including the default pass after a
                                    // failure, is reused for every later row that reaches this
                                    // column.
                                    columnCheckResults.Add(column.Index, columnCheckPassed);
                                }
                                // The first passing column of a passing row ends the search. If no
                                // column passes, the scan moves on to the next row.
                                if (columnCheckPassed)
                                    return this[row.Index, column.Index].Value;
                            }
                        }
                    }
                }
            }
            // No row and column pair passed both checks.
            return string.Empty;
        }

        /// <summary>
        /// Преобразование данных в Dto-объект.
        /// </summary>
        /// <returns>Результат.</returns>
        public TableDto ToDto()
        {
            // Cells are emitted row by row as nested lists, converting each cell through its own
            // ToDto.
            return new TableDto()
            {
                Id = Id,
                Name = Name,
                MeasurementsUnitId = MeasurementsUnit?.Id,
                Styles = Styles.ToDto(),
                Columns = Columns.ToDto(),
                Rows = Rows.ToDto(),
                Cells = Cells.Select(row => row.Select(cell => cell.ToDto()).ToList()).ToList(),
            };
        }

        /// <summary>
        /// The pattern is anchored at the start and captures the digits after Input_. Because the
        /// digits are optional, a bare "Input_" yields an empty group that int.TryParse rejects.
        /// </summary>
        private static readonly Regex _InputsRegEx = new Regex(@"^Input_([0-9]*)");

        /// <summary>
        /// Returns the Input numbers in order of appearance, duplicates kept. For example, "Input_2
        /// &gt; Input_10 &amp;&amp; Input_2 &lt; 5" gives [2, 10, 2]. Callers sort these descending
        /// before substituting.
        /// </summary>
        private int[] GetCellCheckIndexes(DataTableCell cell)
        {
            // A cell that is not styled "check" has no inputs.
            if (cell.Style == null || !cell.Style.Name.Equals("check", StringComparison.InvariantCultureIgnoreCase))
                return Array.Empty<int>();
            List<int> result = new List<int>();
            int index = 0;
            while (index >= 0)
            {
                // The search is ordinal from the current position. When IndexOf returns -1 the
                // loop condition ends the scan.
                index = cell.Value.IndexOf("Input_", index, StringComparison.Ordinal);
                if (index >= 0)
                {
                    var match = _InputsRegEx.Match(cell.Value.Substring(index));
                    // Only the leading digits after the marker are taken, so "Input_12abc" yields
                    // 12.
                    if (match.Success && int.TryParse(match.Groups[1].Value, out int id))
                        result.Add(id);
                    // Advancing by one moves past the current marker, so the next search finds the
                    // following occurrence.
                    index++;
                }
            }
            return result.ToArray();
        }
    }
}
