/*
 * Holds JSON-mapped fields naming a table, an optional cell and input parameter strings, with its
 * value source type set to Table.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web
{
    public record FromTableValueSourceDto: ValueSourceDto
    {
        [JsonPropertyName("tableId")]
        public Guid TableId { get; set; } = Guid.Empty;

        [JsonPropertyName("cellId")]
        public Guid? CellId { get; set; }

        [JsonPropertyName("inputParameters")]
        public List<string> InputParameters { get; set; } = [];

        public FromTableValueSourceDto()
        {
            // Set in the constructor so every instance, including deserialized ones, starts as
            // Table.
            Type = ValueSourceType.Table;
        }
    }
}
