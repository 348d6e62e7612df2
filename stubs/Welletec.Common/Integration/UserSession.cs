// Stand-in for the maker's user session of the common server's sign-in, which no registry serves: only the members this project uses.
using Welletec.Common.Web.DataModels;

namespace Welletec.Common.Web.Integration;

/// <summary>
/// Сеанс вошедшего пользователя.
/// </summary>
public class UserSession
{
    public Guid UserId { get; init; }

    public string Login { get; init; } = string.Empty;

    public string Name { get; init; } = string.Empty;

    public List<UserRole> Roles { get; init; } = [];

    /// <summary>
    /// Комплект продуктов пользователя.
    /// </summary>
    public ProductsKit? ProductsKit { get; init; }
}

/// <summary>
/// Роль пользователя.
/// </summary>
public record UserRole(Guid Id, string Name);

/// <summary>
/// Комплект продуктов пользователя.
/// </summary>
public class ProductsKit
{
    public Guid Id { get; init; }

    public string Name { get; init; } = string.Empty;

    public List<ProductsKitProduct> Products { get; init; } = [];
}

/// <summary>
/// Продукт комплекта пользователя.
/// </summary>
public class ProductsKitProduct : ProductsKitProductDto
{
}
