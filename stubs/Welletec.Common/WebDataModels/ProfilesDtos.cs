// Stand-in for the maker's profiles data models of the common server, which no registry serves: only the members this project uses.
namespace Welletec.Common.Web.DataModels;

/// <summary>
/// Тип значения параметра профиля (передаётся числом).
/// </summary>
public enum ProfileParameterValueType
{
    String,
    Number,
    Boolean,
    Guid
}

/// <summary>
/// Запрос к узлу дерева профилей продукта.
/// </summary>
public class ProfilesRequestDto
{
    public Guid ProductId { get; set; }

    /// <summary>
    /// Путь к узлу: имена узлов от корня.
    /// </summary>
    public List<string> Path { get; set; } = [];
}

/// <summary>
/// Запрос на запись дочерних узлов в узел дерева профилей.
/// </summary>
public class ProfilesTreeNodeRequestDto : ProfilesRequestDto
{
    public List<ProfileTreeNodeDto> Nodes { get; set; } = [];
}

/// <summary>
/// Узел дерева профилей.
/// </summary>
public class ProfileTreeNodeDto
{
    public string Name { get; set; } = string.Empty;

    public List<ProfileParameterDto> Parameters { get; set; } = [];

    public List<ProfileTreeNodeDto> Nodes { get; set; } = [];
}

/// <summary>
/// Параметр узла дерева профилей.
/// </summary>
public class ProfileParameterDto
{
    public string Name { get; set; } = string.Empty;

    public ProfileParameterValueType ValueType { get; set; }

    public string Value { get; set; } = string.Empty;
}
