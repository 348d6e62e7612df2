// Stand-in for the maker's common-server data models (products kits), which no registry serves: only the members this project uses.
using System.Text.Json.Serialization;

namespace Welletec.Common.Web.DataModels;

/// <summary>
/// Снимок комплектов продуктов общего сервера.
/// </summary>
public class ProductsKitsSnapshotDto
{
    /// <summary>
    /// Метка времени снимка (Unix, миллисекунды) в виде текста.
    /// </summary>
    public string Timestamp { get; set; } = string.Empty;

    /// <summary>
    /// Комплекты продуктов.
    /// </summary>
    public List<ProductsKitDto> ProductsKits { get; set; } = [];
}

/// <summary>
/// Комплект продуктов.
/// </summary>
public class ProductsKitDto
{
    public Guid Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public List<ProductsKitProductDto>? Products { get; set; }
}

/// <summary>
/// Продукт в составе комплекта продуктов.
/// </summary>
public class ProductsKitProductDto
{
    public Guid Id { get; set; }

    /// <summary>
    /// Веб-сервер продукта.
    /// </summary>
    public ProductWebServerDto? WebServer { get; set; }

    /// <summary>
    /// База данных продукта.
    /// </summary>
    public ProductDatabaseDto? Database { get; set; }
}

/// <summary>
/// Описание веб-сервера продукта.
/// </summary>
public class ProductWebServerDto
{
    /// <summary>
    /// Адрес сервера для клиентов.
    /// </summary>
    public string RemoteAddress { get; set; } = string.Empty;

    /// <summary>
    /// Идентификатор сервера, совпадающий с идентификатором в его настройках.
    /// </summary>
    public string Identifier { get; set; } = string.Empty;
}

/// <summary>
/// Описание базы данных продукта.
/// </summary>
public class ProductDatabaseDto
{
    /// <summary>
    /// Конфигурация (имя хранилища) базы данных.
    /// </summary>
    // The editor reads it with the serializer's default (case-sensitive) options.
    [JsonPropertyName("configuration")]
    public string Configuration { get; set; } = string.Empty;
}
