// Stand-in for the maker's server-description data models, which no registry serves: only the members this project uses.
namespace Welletec.Common.Web.DataModels;

/// <summary>
/// Состояние сервера; числа совпадают с ServerState сервера расчётов, который отдаёт его как int.
/// </summary>
public enum CommonServerStateDto
{
    Initialization = 0,
    Normal = 1,
    Maintenance = 2
}

/// <summary>
/// Описание сервера в том виде, в каком его читают клиенты.
/// </summary>
public class CommonServerDescriptionDto
{
    public CommonServerStateDto State { get; set; }
}

/// <summary>
/// Расширенное описание сервера продукта.
/// </summary>
public class ServerDescriptionExDto
{
    public string Identifier { get; set; } = string.Empty;

    public string Version { get; set; } = string.Empty;

    public Guid ProductId { get; set; }

    /// <summary>
    /// Состояние сервера (см. <see cref="CommonServerStateDto"/>).
    /// </summary>
    public int State { get; set; }

    public string CommonServerAddress { get; set; } = string.Empty;

    public string? RepositoryVersion { get; set; }
}
