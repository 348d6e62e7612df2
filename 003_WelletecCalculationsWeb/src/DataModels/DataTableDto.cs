using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web.DataModels;

/// <summary>
/// Сериализуемые данные таблицы: стили, столбцы, строки и ячейки (по строкам).
/// </summary>
public record DataTableDto
{
    [JsonPropertyName("styles")]
    public List<DataTableCellStyleDto> Styles { get; set; } = [];

    [JsonPropertyName("columns")]
    public List<DataTableColumnDto> Columns { get; set; } = [];

    [JsonPropertyName("rows")]
    public List<DataTableRowDto> Rows { get; set; } = [];

    [JsonPropertyName("cells")]
    public List<List<DataTableCellDto>> Cells { get; set; } = [];
}

/// <summary>
/// Сериализуемые данные стиля ячеек. Цвета - текст "#AARRGGBB", пустая строка - цвет по умолчанию.
/// </summary>
public record DataTableCellStyleDto
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("background")]
    public string Background { get; set; } = string.Empty;

    [JsonPropertyName("foreground")]
    public string Foreground { get; set; } = string.Empty;

    [JsonPropertyName("fontSize")]
    public double FontSize { get; set; }

    [JsonPropertyName("fontWeight")]
    public string FontWeight { get; set; } = string.Empty;

    [JsonPropertyName("fontStyle")]
    public string FontStyle { get; set; } = string.Empty;
}

/// <summary>
/// Сериализуемые данные столбца таблицы.
/// </summary>
public record DataTableColumnDto
{
    [JsonPropertyName("width")]
    public int Width { get; set; }
}

/// <summary>
/// Сериализуемые данные строки таблицы.
/// </summary>
public record DataTableRowDto;

/// <summary>
/// Сериализуемые данные ячейки таблицы.
/// </summary>
public record DataTableCellDto
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("style")]
    public string Style { get; set; } = string.Empty;

    [JsonPropertyName("rowSpan")]
    public int RowSpan { get; set; } = 1;

    [JsonPropertyName("columnSpan")]
    public int ColumnSpan { get; set; } = 1;

    [JsonPropertyName("isMerged")]
    public bool IsMerged { get; set; }

    [JsonPropertyName("value")]
    public string Value { get; set; } = string.Empty;
}
