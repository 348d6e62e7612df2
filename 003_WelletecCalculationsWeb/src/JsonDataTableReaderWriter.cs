/*
 * Maps a DataTableDto to and from a caller-supplied JsonObject that holds four top-level arrays:
 * styles, columns, rows and cells. Read fills only the parts whose key is present. Within each
 * object it copies only the properties that exist, so absent data keeps the DTO's constructed
 * values. Write replaces the object's whole contents with freshly built arrays. Cells are kept as
 * a separate array of per-row arrays rather than nested in row entries, and properties are matched
 * by key, so their order does not matter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

using Welletec.Calculations.Web.DataModels;

namespace Welletec.Calculations.Web;

internal class JsonDataTableReaderWriter(JsonObject document) : IDataTableReaderWriter
{
	/// <summary>
	/// Both methods work on this object in place; Write mutates it, so the caller sees the result
	/// without any return value.
	/// </summary>
	private readonly JsonObject _Document = document;

	public DataTableDto Read()
	{
		DataTableDto result = new();

		// A missing key or a JSON null gives null and skips that part; any other value must be a
		// JSON array for AsArray.
		var node = _Document[JsonDataTableNames.CellStyleCollection.STORAGE_ROOT]?.AsArray();
		if (node is not null)
		{
			result.Styles = ReadStylesCollection(node);
		}

		node = _Document[JsonDataTableNames.ColumnCollection.STORAGE_ROOT]?.AsArray();
		if (node is not null)
		{
			result.Columns = ReadColumnsCollection(node);
		}

		node = _Document[JsonDataTableNames.RowCollection.STORAGE_ROOT]?.AsArray();
		if (node is not null)
		{
			result.Rows = ReadRowsCollection(node);
		}

		node = _Document[JsonDataTableNames.CellCollection.STORAGE_ROOT]?.AsArray();
		if (node is not null)
		{
			result.Cells = ReadCellsCollection(node);
		}

		return result;
	}

	public void Write(DataTableDto data)
	{
		// Clearing first lets the Add calls below succeed, since JsonObject.Add rejects a key that
		// already exists, and it also drops any keys other than these four.
		_Document.Clear();

		_Document.Add(JsonDataTableNames.CellStyleCollection.STORAGE_ROOT, WriteStylesCollection(data.Styles));

		_Document.Add(JsonDataTableNames.ColumnCollection.STORAGE_ROOT, WriteColumnsCollection(data.Columns));

		_Document.Add(JsonDataTableNames.RowCollection.STORAGE_ROOT, WriteRowsCollection(data.Rows));

		_Document.Add(JsonDataTableNames.CellCollection.STORAGE_ROOT, WriteCellsCollection(data.Cells));
	}

	#region --- Чтение ---

	private List<DataTableCellStyleDto> ReadStylesCollection(JsonArray data)
	{
		// Each entry must be a JSON object; the list keeps the array's order.
		return data.Select(item => ReadStyle(item.AsObject())).ToList();
	}

	private DataTableCellStyleDto ReadStyle(JsonObject data)
	{
		DataTableCellStyleDto result = new();

		// Each property is copied only if present, and GetValue needs the stored value to convert
		// to the property's type, such as a number for FontSize.
		var node = data[JsonDataTableNames.CellStyle.NAME]?.AsValue();
		if (node is not null)
		{
			result.Name = node.GetValue<string>();
		}
		node = data[JsonDataTableNames.CellStyle.BACKGROUND]?.AsValue();
		if (node is not null)
		{
			result.Background = node.GetValue<string>();
		}

		node = data[JsonDataTableNames.CellStyle.FOREGROUND]?.AsValue();
		if (node is not null)
		{
			result.Foreground = node.GetValue<string>();
		}

		node = data[JsonDataTableNames.CellStyle.FONTSIZE]?.AsValue();
		if (node is not null)
		{
			result.FontSize = node.GetValue<double>();
		}

		node = data[JsonDataTableNames.CellStyle.FONTWEIGHT]?.AsValue();
		if (node is not null)
		{
			result.FontWeight = node.GetValue<string>();
		}

		node = data[JsonDataTableNames.CellStyle.FONTSTYLE]?.AsValue();
		if (node is not null)
		{
			result.FontStyle = node.GetValue<string>();
		}

		return result;
	}

	private List<DataTableColumnDto> ReadColumnsCollection(JsonArray data)
	{
		return data.Select(item => ReadColumn(item.AsObject())).ToList();
	}

	private DataTableColumnDto ReadColumn(JsonObject data)
	{
		DataTableColumnDto result = new();

		// Width is stored under the key Column.WEIGHT, the same key WriteColumn uses, so the two
		// stay in agreement.
		var node = data[JsonDataTableNames.Column.WEIGHT]?.AsValue();
		if (node is not null)
		{
			result.Width = node.GetValue<int>();
		}

		return result;
	}

	private List<DataTableRowDto> ReadRowsCollection(JsonArray data)
	{
		return data.Select(item => ReadRow(item.AsObject())).ToList();
	}

	/// <summary>
	/// Row entries carry no data, so only their count survives a round trip.
	/// </summary>
	private DataTableRowDto ReadRow(JsonObject data)
	{
		return new();
	}

	private List<List<DataTableCellDto>> ReadCellsCollection(JsonArray data)
	{
		List<List<DataTableCellDto>> result = [];

		foreach (var item in data)
		{
			List<DataTableCellDto> row = [];

			// A null row entry yields an empty cell list, so result keeps one list for every entry
			// of data.
			foreach (var node in item?.AsArray() ?? [])
			{
				row.Add(ReadCell(node.AsObject()));
			}

			result.Add(row);
		}

		return result;
	}

	private DataTableCellDto ReadCell(JsonObject data)
	{
		DataTableCellDto result = new();

		var node = data[JsonDataTableNames.Cell.ID]?.AsValue();
		if (node is not null)
		{
			result.Id = node.GetValue<string>();
		}

		node = data[JsonDataTableNames.Cell.STYLE]?.AsValue();
		if (node is not null)
		{
			result.Style = node.GetValue<string>();
		}

		node = data[JsonDataTableNames.Cell.ROWSPAN]?.AsValue();
		if (node is not null)
		{
			result.RowSpan = node.GetValue<int>();
		}

		node = data[JsonDataTableNames.Cell.COLSPAN]?.AsValue();
		if (node is not null)
		{
			result.ColumnSpan = node.GetValue<int>();
		}

		node = data[JsonDataTableNames.Cell.MERGED]?.AsValue();
		if (node is not null)
		{
			result.IsMerged = node.GetValue<bool>();
		}

		node = data[JsonDataTableNames.Cell.VALUE]?.AsValue();
		if (node is not null)
		{
			result.Value = node.GetValue<string>();
		}

		return result;
	}

	#endregion

	#region --- Запись ---

	private JsonArray WriteStylesCollection(List<DataTableCellStyleDto> data)
	{
		JsonArray result = [];

		foreach (var item in data)
		{
			result.Add(WriteStyle(item));
		}

		return result;
	}

	private JsonObject WriteStyle(DataTableCellStyleDto data)
	{
		// These keys are the ones ReadStyle looks up, so adding a style property needs a matching
		// entry in both places.
		return new()
		{
			{ JsonDataTableNames.CellStyle.NAME, data.Name },
			{ JsonDataTableNames.CellStyle.BACKGROUND, data.Background },
			{ JsonDataTableNames.CellStyle.FOREGROUND, data.Foreground },
			{ JsonDataTableNames.CellStyle.FONTSIZE, data.FontSize },
			{ JsonDataTableNames.CellStyle.FONTWEIGHT, data.FontWeight },
			{ JsonDataTableNames.CellStyle.FONTSTYLE, data.FontStyle },
		};
	}

	private JsonArray WriteColumnsCollection(List<DataTableColumnDto> data)
	{
		JsonArray result = [];

		foreach (var item in data)
		{
			result.Add(WriteColumn(item));
		}

		return result;
	}

	private JsonObject WriteColumn(DataTableColumnDto data)
	{
		return new()
		{
			{ JsonDataTableNames.Column.WEIGHT, data.Width },
		};
	}

	private JsonArray WriteRowsCollection(List<DataTableRowDto> data)
	{
		JsonArray result = [];

		foreach (var item in data)
		{
			result.Add(WriteRow(item));
		}

		return result;
	}

	/// <summary>
	/// Each row is written as an empty object, matching ReadRow, which reads nothing from it.
	/// </summary>
	private JsonObject WriteRow(DataTableRowDto data)
	{
		return new();
	}

	/// <summary>
	/// The outer array keeps the row order of data and each inner array keeps the cell order;
	/// ReadCellsCollection restores both as nested lists.
	/// </summary>
	private JsonArray WriteCellsCollection(List<List<DataTableCellDto>> data)
	{
		JsonArray result = [];

		foreach (var item in data)
		{
			JsonArray row = [];

			foreach (var cell in item)
			{
				row.Add(WriteCell(cell));
			}

			result.Add(row);
		}

		return result;
	}

	private JsonObject WriteCell(DataTableCellDto data)
	{
		// COLSPAN comes before ROWSPAN here, but ReadCell looks them up by key, so the order has
		// no effect.
		return new()
		{
			{ JsonDataTableNames.Cell.ID, data.Id },
			{ JsonDataTableNames.Cell.STYLE, data.Style },
			{ JsonDataTableNames.Cell.COLSPAN, data.ColumnSpan },
			{ JsonDataTableNames.Cell.ROWSPAN, data.RowSpan },
			{ JsonDataTableNames.Cell.MERGED, data.IsMerged },
			{ JsonDataTableNames.Cell.VALUE, data.Value },
		};
	}

	#endregion
}
