/*
 * Serializes a DataTableDto to and from a length-prefixed binary layout on a caller-supplied
 * stream. Write emits three sections in fixed order: styles, columns, then rows. Each section is
 * an Int32 byte count followed by a run of records, and each record is again an Int32 length and
 * its payload. Each row record is itself a run of length-prefixed cell records, so Read parses the
 * third section twice: once for row objects and once for cell lists. Fields are written and read
 * in matching order, so changing one side needs the same change on the other.
 */
using Welletec.Calculations.Web.DataModels;

using System.Collections.Generic;
using System.IO;

namespace Welletec.Calculations.Web;

internal class BinaryDataTableReaderWriter(Stream stream) : IDataTableReaderWriter
{
	/// <summary>
	/// Read and Write wrap this stream in a BinaryReader or BinaryWriter created without leaveOpen,
	/// so disposing it also closes the stream and an instance serves a single call.
	/// </summary>
	private readonly Stream _Stream = stream;

	public DataTableDto Read()
	{
		DataTableDto document = new();

		using BinaryReader br = new(_Stream);

		// A section length of 0 or less skips the section and leaves the matching DTO property as
		// constructed.
		int dataLength = br.ReadInt32();
		if (dataLength > 0)
		{
			document.Styles = ReadStylesCollection(br.ReadBytes(dataLength));
		}
		/////////////////////////////////////////////////////////////////////////////
		dataLength = br.ReadInt32();
		if (dataLength > 0)
		{
			document.Columns = ReadColumnsCollection(br.ReadBytes(dataLength));
		}
		/////////////////////////////////////////////////////////////////////////////
		dataLength = br.ReadInt32();
		if (dataLength > 0)
		{
			// The row count comes from the number of row records, and the cell lists come from the
			// cell records nested inside them.
			byte[] data = br.ReadBytes(dataLength);
			document.Rows = ReadRowsCollection(data);
			document.Cells = ReadCells(data);
		}

		return document;
	}

	public void Write(DataTableDto data)
	{
		using BinaryWriter bw = new(_Stream);

		// Each section is built in memory first so that its byte count can precede it; an empty
		// collection gives length 0 and no payload, which Read treats as an absent section.
		byte[] temp = WriteStylesCollection(data.Styles);

		bw.Write(temp.Length);
		if (temp.Length != 0)
		{
			bw.Write(temp);
		}

		temp = WriteColumnsCollection(data.Columns);
		bw.Write(temp.Length);
		if (temp.Length != 0)
		{
			bw.Write(temp);
		}

		// Cells is indexed in step with Rows, so it must hold at least as many lists as there are
		// rows; lists beyond the row count are not written.
		temp = WriteRowsCollection(data.Rows, data.Cells);
		bw.Write(temp.Length);
		if (temp.Length != 0)
		{
			bw.Write(temp);
		}
	}

	#region --- Чтение ---

	private List<DataTableCellStyleDto> ReadStylesCollection(byte[] data)
	{
		List<DataTableCellStyleDto> result = [];

		using MemoryStream ms = new(data);
		using BinaryReader br = new(ms);

		long i = 0;
		// A zero length ends the collection, but WriteStyle never yields one: five strings of at
		// least one prefix byte each plus the 8-byte FontSize give at least 13 bytes.
		int recordLength = br.ReadInt32();
		// Each record is an Int32 length plus its bytes, so i advances by 4 + recordLength; e.g. two
		// 10-byte records end at i = 28.
		while (recordLength != 0)
		{
			result.Add(ReadStyle(br.ReadBytes(recordLength)));

			i += 4;
			i += recordLength;

			if (i < data.Length)
			{
				recordLength = br.ReadInt32();
			}
			else
			{
				recordLength = 0;//в качестве конца данных принимается не только длина = 0, но и в том числе нехватка информации
			}
		}

		return result;
	}

	private DataTableCellStyleDto ReadStyle(byte[] data)
	{
		DataTableCellStyleDto result = new();

		using MemoryStream ms = new(data);
		using BinaryReader br = new(ms);

		result.Name = br.ReadString();
		result.Background = br.ReadString();
		result.Foreground = br.ReadString();
		result.FontSize = br.ReadDouble();
		result.FontWeight = br.ReadString();
		result.FontStyle = br.ReadString();

		return result;
	}

	private List<DataTableColumnDto> ReadColumnsCollection(byte[] data)
	{
		List<DataTableColumnDto> result = [];

		using MemoryStream ms = new(data);
		using BinaryReader br = new(ms);

		long i = 0;
		// A column record is always 4 bytes, the Int32 Width, so n columns take 8 × n bytes in the
		// section.
		int recordLength = br.ReadInt32();
		while (recordLength != 0)
		{
			result.Add(ReadColumn(br.ReadBytes(recordLength)));

			i += 4;
			i += recordLength;

			if (i < data.Length)
			{
				recordLength = br.ReadInt32();
			}
			else
			{
				recordLength = 0;//в качестве конца данных принимается не только длина = 0, но и в том числе нехватка информации
			}
		}

		return result;
	}

	private DataTableColumnDto ReadColumn(byte[] data)
	{
		DataTableColumnDto result = new();

		using MemoryStream ms = new(data);
		using BinaryReader br = new(ms);

		result.Width = br.ReadInt32();

		return result;
	}

	private List<DataTableRowDto> ReadRowsCollection(byte[] data)
	{
		List<DataTableRowDto> result = [];

		using MemoryStream ms = new(data);
		using BinaryReader br = new(ms);

		long i = 0;
		int recordLength = br.ReadInt32();
		// This loop ends on position alone, so a zero-length row record, written for a row with no
		// cells, still yields a row.
		while (i < data.Length)
		{
			result.Add(ReadRow(br.ReadBytes(recordLength)));

			i += 4;
			i += recordLength;

			if (i < data.Length)
			{
				recordLength = br.ReadInt32();
			}
		}

		return result;
	}

	private DataTableRowDto ReadRow(byte[] data)
	{
		return new();
	}

	/// <summary>
	/// Walks the same row records as ReadRowsCollection and gives one cell list per row; for
	/// example, a row with cells of 20 and 30 bytes has a 58-byte payload (4 + 20 + 4 + 30) and
	/// takes 62 bytes in the section.
	/// </summary>
	private List<List<DataTableCellDto>> ReadCells(byte[] data)
	{
		List<List<DataTableCellDto>> result = [];

		using MemoryStream ms = new(data);
		using BinaryReader br = new(ms);

		long i = 0;
		int recordLength = br.ReadInt32();
		while (i < data.Length)
		{
			// The nested stream and reader are disposed at the end of each iteration, while br
			// keeps its position in the section.
			byte[] rowData = br.ReadBytes(recordLength);
			using MemoryStream mss = new(rowData);
			using BinaryReader brs = new(mss);
			{
				long j = 0;
				// A row with no cells is written with length 0 and is read here as an empty list; the
				// check also guards a row shorter than one length prefix.
				int len = rowData.Length >= 4 ? brs.ReadInt32() : 0;
				List<DataTableCellDto> cells = [];
				while (len != 0)
				{
					cells.Add(ReadCell(brs.ReadBytes(len)));

					j += 4;
					j += len;

					if (j < rowData.Length)
					{
						len = brs.ReadInt32();
					}
					else
					{
						len = 0;//в качестве конца данных принимается не только длина = 0, но и в том числе нехватка информации
					}
				}

				result.Add(cells);
			}

			i += 4;
			i += recordLength;

			if (i < data.Length)
			{
				recordLength = br.ReadInt32();
			}
		}

		return result;
	}

	private DataTableCellDto ReadCell(byte[] data)
	{
		DataTableCellDto result = new();

		using MemoryStream ms = new(data);
		using BinaryReader br = new(ms);

		// Field order must match WriteCell: Id, Style, RowSpan, ColumnSpan, IsMerged, Value.
		result.Id = br.ReadString();
		result.Style = br.ReadString();
		result.RowSpan = br.ReadInt32();
		result.ColumnSpan = br.ReadInt32();
		result.IsMerged = br.ReadBoolean();
		result.Value = br.ReadString();

		return result;
	}

	#endregion

	#region --- Запись ---

	private byte[] WriteStylesCollection(List<DataTableCellStyleDto> data)
	{
		using MemoryStream ms = new();
		using BinaryWriter bw = new(ms);

		foreach (var item in data)
		{
			byte[] temp = WriteStyle(item);

			bw.Write(temp.Length);
			bw.Write(temp);
		}

		return ms.ToArray();
	}

	private byte[] WriteStyle(DataTableCellStyleDto data)
	{
		using MemoryStream ms = new();
		using BinaryWriter bw = new(ms);

		bw.Write(data.Name);
		bw.Write(data.Background);
		bw.Write(data.Foreground);
		bw.Write(data.FontSize);
		bw.Write(data.FontWeight);
		bw.Write(data.FontStyle);

		return ms.ToArray();
	}

	private byte[] WriteColumnsCollection(List<DataTableColumnDto> data)
	{
		using MemoryStream ms = new();
		using BinaryWriter bw = new(ms);

		foreach (var item in data)
		{
			byte[] temp = WriteColumn(item);

			bw.Write(temp.Length);
			bw.Write(temp);
		}

		return ms.ToArray();
	}

	private byte[] WriteColumn(DataTableColumnDto data)
	{
		using MemoryStream ms = new();
		using BinaryWriter bw = new(ms);

		bw.Write(data.Width);

		return ms.ToArray();
	}

	/// <summary>
	/// Emits one record per row whose payload comes from WriteRow; the DataTableRowDto itself
	/// contributes no bytes.
	/// </summary>
	private byte[] WriteRowsCollection(List<DataTableRowDto> data, List<List<DataTableCellDto>> cells)
	{
		using MemoryStream ms = new();
		using BinaryWriter bw = new(ms);

		int i = 0;
		foreach (var item in data)
		{
			byte[] temp = WriteRow(item, cells[i]);

			bw.Write(temp.Length);
			bw.Write(temp);

			i++;
		}

		return ms.ToArray();
	}

	/// <summary>
	/// The data parameter is not written, and a row with no cells returns an empty array, which
	/// becomes a zero-length record.
	/// </summary>
	private byte[] WriteRow(DataTableRowDto data, List<DataTableCellDto> cells)
	{
		using MemoryStream ms = new();
		using BinaryWriter bw = new(ms);

		foreach (var item in cells)
		{
			byte[] temp = WriteCell(item);

			bw.Write(temp.Length);
			bw.Write(temp);
		}

		return ms.ToArray();
	}

	private byte[] WriteCell(DataTableCellDto data)
	{
		using MemoryStream ms = new();
		using BinaryWriter bw = new(ms);

		bw.Write(data.Id);
		bw.Write(data.Style);
		bw.Write(data.RowSpan);
		bw.Write(data.ColumnSpan);
		bw.Write(data.IsMerged);
		bw.Write(data.Value);

		return ms.ToArray();
	}

	#endregion
}
