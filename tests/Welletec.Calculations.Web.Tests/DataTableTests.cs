/*
 * Unit tests for DataTable, its DataTableReaderWriter and the value-source JSON converters. Tables
 * are compared through Snapshot, the JSON of ToDto, so equal snapshots mean equal cells, merges
 * and styles. The structure tests rely on the default new table: four rows with the comment last,
 * a header at [0,0] spanning two rows and two columns, and a comment at [3,0] spanning all three
 * columns. They insert a row or column, check how the merges widen, then remove it and expect the
 * first snapshot again.
 */
using System.Drawing;
using System.Text.Json;
using Welletec.Calculations.Web;
using Welletec.Calculations.Web.Converters;
using Welletec.Calculations.Web.DataModels;
using Welletec.Data;

namespace Welletec.Calculations.Web.Tests;

public class DataTableTests
{
	private static string Snapshot( DataTable table ) => JsonSerializer.Serialize( table.ToDto() );

	/// <summary>A table with a merge of its own, a coloured bold style and a fractional font size.</summary>
	private static DataTable CreateTable()
	{
		var table = new DataTable();
		// The new row lands above the default data row, so [2,0] can merge downward with the
		// shifted data cell, giving the RowSpan of 2 checked after reading.
		table.Rows.Insert( 2 );
		Assert.True( table[2, 0].CanMergeWith( Edge.Bottom ) );
		table[2, 0].MergeWith( Edge.Bottom );
		// Quotes, angle brackets and an ampersand make each text format escape the value.
		table[2, 0].Value = "Группа <1> & \"2\"";
		// The shared data style is changed, so a fractional font size, an ARGB colour and a weight
		// must all survive the round trip.
		var style = table.Styles[DataTable.DATA_STYLE_NAME];
		style.FontSize = 12.5;
		style.Background = Color.FromArgb( 255, 200, 10, 20 );
		style.FontWeight = "bold";
		return table;
	}

	[Theory]
	[InlineData( SerializationFormat.Xml )]
	[InlineData( SerializationFormat.XmlCompact )]
	[InlineData( SerializationFormat.Json )]
	[InlineData( SerializationFormat.Bson )]
	[InlineData( SerializationFormat.Binary )]
	public void Write_ThenRead_GivesTheSameTable( SerializationFormat format )
	{
		var table = CreateTable();

		var written = DataTableReaderWriter.Write( table, format );
		// Write returns either a byte array or a string depending on the format, and Read, which
		// has an overload for each, gets no format argument, so it must tell the format from the
		// content.
		var read = written is byte[] bytes ? DataTableReaderWriter.Read( bytes ) : DataTableReaderWriter.Read( (string)written );

		Assert.Equal( Snapshot( table ), Snapshot( read ) );
		Assert.Equal( 12.5, read.Styles[DataTable.DATA_STYLE_NAME].FontSize );
		// Colours are compared by ToArgb because Color equality also compares how the colour was
		// made, not only its value.
		Assert.Equal( Color.FromArgb( 255, 200, 10, 20 ).ToArgb(), read.Styles[DataTable.DATA_STYLE_NAME].Background.ToArgb() );
		Assert.Equal( 2, read[2, 0].RowSpan );
		Assert.True( read[3, 0].IsMerged );
	}

	[Fact]
	public void BinaryWrite_ThenRead_KeepsARowWithNoCells_AndTheRowsAfterIt()
	{
		var dto = new DataTable().ToDto();
		// Row 1 gets an empty cell list, which the binary form must still record so that rows 2
		// and 3 keep their places; the comment text on row 3 checks this.
		dto.Cells[1] = [];
		var table = new DataTable( dto );

		var read = DataTableReaderWriter.Read( (byte[])DataTableReaderWriter.Write( table, SerializationFormat.Binary ) );

		Assert.Equal( Snapshot( table ), Snapshot( read ) );
		Assert.Equal( 4, read.Rows.Count );
		Assert.Equal( "Комментарий", read[3, 0].Value );
	}

	[Fact]
	public void Read_RejectsDataOfNoKnownFormat()
	{
		Assert.Throws<FormatException>( () => DataTableReaderWriter.Read( "table" ) );
		// Empty input and text of no known format both give FormatException.
		Assert.Throws<FormatException>( () => DataTableReaderWriter.Read( Array.Empty<byte>() ) );
		var dto = new DataTable().ToDto();
		dto.Cells.Add( [] );
		// The constructor rejects a DTO with an extra, empty cell row, using the same exception as
		// unreadable serialized data.
		Assert.Throws<FormatException>( () => new DataTable( dto ) );
	}

	[Fact]
	public void RowInsertedInsideTheHeader_WidensItsMerge_AndRemovingItRestoresTheTable()
	{
		var table = new DataTable();
		var before = Snapshot( table );

		table.Rows.Insert( 1 );

		// Inserting at row 1 falls inside the two-row header, so its span grows from 2 to 3 and
		// the new cells under the header's two columns are merged, while the third column's cell
		// is not.
		Assert.Equal( 3, table[0, 0].RowSpan );
		Assert.True( table[1, 0].IsMerged && table[1, 1].IsMerged );
		Assert.False( table[1, 2].IsMerged );
		// The inserted row may be removed, but row 1 of the original table may not, since it lies
		// inside the header merge.
		Assert.True( table.Rows.CanRemove( 1 ) );
		table.Rows.Remove( 1 );
		Assert.Equal( before, Snapshot( table ) );
		Assert.False( table.Rows.CanRemove( 1 ) );
	}

	[Fact]
	public void ColumnInsertedInsideTheHeader_WidensHeaderAndComment_AndRemovingItRestoresTheTable()
	{
		var table = new DataTable();
		var before = Snapshot( table );

		table.Columns.Insert( 1 );

		Assert.Equal( 3, table[0, 0].ColumnSpan );
		// The comment row spans every column, so it widens from 3 to 4 along with the header.
		Assert.Equal( 4, table[3, 0].ColumnSpan );
		Assert.True( table[0, 1].IsMerged && table[1, 1].IsMerged && table[3, 1].IsMerged );
		Assert.True( table.Columns.CanRemove( 1 ) );
		table.Columns.Remove( 1 );
		Assert.Equal( before, Snapshot( table ) );
		Assert.False( table.Columns.CanRemove( 1 ) );
	}

	[Fact]
	public void ColumnInsertedBeforeTheLastColumn_WidensTheCommentOnce_AndRemovingItRestoresTheTable()
	{
		var table = new DataTable();
		var before = Snapshot( table );

		table.Columns.Insert( 2 );

		// Inserting at 2 lies outside the header but inside the comment, so only the comment
		// widens, and by exactly one column.
		Assert.Equal( table.Columns.Count, table[3, 0].ColumnSpan );
		Assert.True( table[3, 2].IsMerged && table[3, 3].IsMerged );
		Assert.True( table.Columns.CanRemove( 2 ) );
		table.Columns.Remove( 2 );
		Assert.Equal( before, Snapshot( table ) );
	}

	[Fact]
	public void ColumnAppended_JoinsTheCommentAndGetsADataCell()
	{
		var table = new DataTable();

		// Index 3 equals the column count, so the column is appended after the last.
		table.Columns.Insert( 3 );

		Assert.Equal( 4, table[3, 0].ColumnSpan );
		Assert.True( table[3, 3].IsMerged );
		Assert.Equal( DataTable.DATA_STYLE_NAME, table[2, 3].Style.Name );
		// The new data cell takes the data style and an Id of its own rather than its neighbour's.
		Assert.NotEqual( table[2, 2].Id, table[2, 3].Id );
	}

	[Fact]
	public void ValueSourceConverter_ReadsEachTypeBack_AndRejectsAnUnknownType()
	{
		var options = new JsonSerializerOptions { Converters = { new ValueSourceDtoJsonConverter() } };
		ValueSourceDto[] sources =
		[
			new TableValueSourceDto { TableId = Guid.NewGuid(), CellId = Guid.NewGuid(), InputParameters = ["a", "b"] },
			new ExpressionValueSourceDto { Expression = "a + b", MeasurementsUnitId = "V1" },
			new GuideValueSourceDto { Name = "Плотность", Reference = "D" },
			new UserValueSourceDto { AllowableValuesType = AllowableValuesType.Range }
		];
		// Each source must come back as the same concrete type and serialize to identical JSON.
		foreach( var source in sources )
		{
			var json = JsonSerializer.Serialize( source, options );
			var read = JsonSerializer.Deserialize<ValueSourceDto>( json, options )!;
			Assert.IsType( source.GetType(), read );
			Assert.Equal( json, JsonSerializer.Serialize( read, options ) );
		}
		// The server finds the parameters of a table by this prefix of the stored value source.
		Assert.StartsWith( $"{{\"tableId\":\"{( (TableValueSourceDto)sources[0] ).TableId}\"", JsonSerializer.Serialize( sources[0], options ) );
		// Serialized without the converter in options, the ParameterDto still restores the table
		// source, so ParameterDto's own serialization setup resolves ValueSource to its concrete
		// type.
		var parameter = JsonSerializer.Deserialize<ParameterDto>( JsonSerializer.Serialize( new ParameterDto { ValueSource = sources[0] } ) )!;
		Assert.IsType<TableValueSourceDto>( parameter.ValueSource );

		// An unknown type number and a missing type property both throw JsonException.
		Assert.Throws<JsonException>( () => JsonSerializer.Deserialize<ValueSourceDto>( "{\"type\":99}", options ) );
		Assert.Throws<JsonException>( () => JsonSerializer.Deserialize<ValueSourceDto>( "{\"expression\":\"a\"}", options ) );
	}

	[Fact]
	public void ParameterValueSourceConverter_ReadsAFormulaSourceBack_AndTellsItFromACalculation()
	{
		var options = new JsonSerializerOptions { Converters = { new ParameterValueSourceDtoJsonConverter() } };
		// A formula parameter as older databases store it: the server selects these by type 4.
		const string stored = "{\"formula\":\"a+b\",\"type\":4}";

		// The stored formula form is read into CalculableValueSourceDto, and a source this
		// converter writes reads back the same way.
		Assert.Equal( "a+b", Assert.IsType<CalculableValueSourceDto>( JsonSerializer.Deserialize<ValueSourceDto>( stored, options ) ).Formula );
		var json = JsonSerializer.Serialize<ValueSourceDto>( new CalculableValueSourceDto { Formula = "a*b", MeasurementsUnitId = "V1" }, options );
		Assert.Equal( "a*b", Assert.IsType<CalculableValueSourceDto>( JsonSerializer.Deserialize<ValueSourceDto>( json, options ) ).Formula );
		var calculation = JsonSerializer.Serialize<ValueSourceDto>( new CalculationValueSourceDto { CalculationId = Guid.NewGuid() }, options );
		// A calculation source written by the same converter throws on reading, so the converter
		// doesn't confuse it with a formula source.
		Assert.Throws<JsonException>( () => JsonSerializer.Deserialize<ValueSourceDto>( calculation, options ) );
	}
}
