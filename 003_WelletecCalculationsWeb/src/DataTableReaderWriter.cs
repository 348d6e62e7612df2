namespace Welletec.Calculations.Web
{
	using Welletec.Calculations.Web.DataModels;
	using Welletec.Data;
	using System;
	using System.IO;
	using System.Text.Json;
	using System.Text.Json.Nodes;
	using System.Xml.Linq;

	public static class DataTableReaderWriter
	{

		/// <summary>Чтение таблицы из строки.</summary>
		/// <param name="data">Строка, из которой осуществляется чтение.</param>
		/// <returns>Таблица, считанная из строки.</returns>
		/// <exception cref="System.FormatException">Строка содержит данные неверного формата.</exception>
		public static DataTable Read( string data )
		{
			IDataTableReaderWriter readerWriter;
			// The format is picked from the first character after leading whitespace: '<' for XML,
			// '{' for JSON.
			if( data.TrimStart().StartsWith( '<' ) )
			{
				var doc = XDocument.Parse( data );
				readerWriter = new XmlDataTableReaderWriter( doc );
			}
			else if( data.TrimStart().StartsWith( '{' ) )
			{
				// JSON that parses to null or to a non-object value fails here instead of being
				// read.
				var doc = JsonNode.Parse( data )?.AsObject();
				if( doc == null ) throw new FormatException( Resources.Table_DataIsNotTableRepresentation );
				//
				readerWriter = new JsonDataTableReaderWriter( doc );
			}
			else
				throw new FormatException( Resources.Table_DataIsNotTableRepresentation );

			var tableData = readerWriter.Read();
			return new DataTable( tableData );
		}
		/// <summary>Чтение таблицы из потока.</summary>
		/// <param name="data">Поток байтов, из которого осуществляется чтение.</param>
		/// <returns>Таблица, считанная из потока.</returns>
		/// <exception cref="System.FormatException">Поток содержит данные неверного формата.</exception>
		public static DataTable Read( byte[] data )
		{
			// An empty byte array is rejected before the binary reader is created.
			if( data.Length == 0 ) throw new FormatException( Resources.Table_DataIsNotTableRepresentation );
			using( var stream = new MemoryStream( data ) )
			{
				var brw = new BinaryDataTableReaderWriter( stream );
				var tableData = brw.Read();
				return new DataTable( tableData );
			}
		}
		/// <summary>Запись таблицы в <see cref="string"/> или <see cref="byte"/><c>[]</c>.</summary>
		/// <param name="table">Таблица, в которую осуществляется запись.</param>
		/// <param name="format">Формат записи.</param>
		/// <returns>Строковое представление таблицы в заданном формате.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Format is not supported.</exception>
		public static object Write( DataTable table, SerializationFormat format = SerializationFormat.Xml )
		{
			var data = table.ToDto();
			switch( format )
			{
				case SerializationFormat.Binary:
					using( var stream = new MemoryStream() )
					{
						var brw = new BinaryDataTableReaderWriter( stream );
						brw.Write( data );
						return stream.ToArray();
					}
				case SerializationFormat.Xml:
				case SerializationFormat.XmlCompact:
					// XML output is written under a root element named "table"; XmlCompact without indentation.
					var doc = new XDocument( new XElement( XmlDataTableNames.STORAGE_ROOT ) );
					var xrw = new XmlDataTableReaderWriter( doc );
					xrw.Write( data );
					return doc.ToString( format == SerializationFormat.Xml ? SaveOptions.None : SaveOptions.DisableFormatting );
				case SerializationFormat.Json:
				case SerializationFormat.Bson:
					// Bson is kept as text too (compact JSON), so Read(string) reads it back.
					var json = new JsonObject();
					var jrw = new JsonDataTableReaderWriter( json );
					jrw.Write( data );
					return format == SerializationFormat.Json ? json.ToString() : json.ToJsonString();
				default:
					throw new ArgumentOutOfRangeException( nameof( format ), format, "Формат не поддерживается." );
			}
		}

	}

}// namespace Welletec.Calculations.Web
