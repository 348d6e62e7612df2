// Stand-in for the maker's Swagger helpers (Welletec.Common.Web.Swagger), which no registry serves: the attributes and
// SwaggerGenOptions extensions the calculations server calls, written as small Swashbuckle filters.
namespace Welletec.Common.Web.Swagger;

/// <summary> Тег (раздел) документации Swagger для контроллера или действия </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class SwaggerTagAttribute(string name) : Attribute
{
	public string Name { get; } = name;
}

/// <summary> Исключает контроллер или действие из документации Swagger </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class SwaggerExcludeAttribute : Attribute
{
}

/// <summary> Наборы тегов для <see cref="SwaggerOptionsExtensions.UseSwaggerTags"/> </summary>
public static class SwaggerTags
{
	/// <summary> Все теги: документируются все действия </summary>
	public static readonly string[] All = [];
}
