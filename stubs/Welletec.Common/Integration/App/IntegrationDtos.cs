// Stand-in for the maker's DTOs of the browser integrator protocol (the editor's local host), which no registry serves: only the members this project uses.
namespace Welletec.Common.Web.Integration.App;

/// <summary>
/// Контекст, который интегратор получает от локального хоста.
/// </summary>
public class IntegrationContextDto
{
    public string Action { get; set; } = string.Empty;

    public string ActionName { get; set; } = string.Empty;

    public object ActionParameters { get; set; } = string.Empty;

    public string AccessToken { get; set; } = string.Empty;
}

/// <summary>
/// Параметры действия выбора определения свойства (у действия их нет).
/// </summary>
public class SelectPropertyDefinitionDto
{
}

/// <summary>
/// Результат работы интегратора.
/// </summary>
public class IntegrationCompleteDto
{
    public bool IsSuccess { get; set; }

    public string? Result { get; set; }
}
