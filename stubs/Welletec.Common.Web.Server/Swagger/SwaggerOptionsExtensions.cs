// Stand-in for the maker's Swagger helpers (Welletec.Common.Web.Swagger): see SwaggerAttributes.cs.
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Welletec.Common.Web.Swagger;

public static class SwaggerOptionsExtensions
{
	/// <summary> Убрать из документа действия с <see cref="SwaggerExcludeAttribute"/> </summary>
	public static void UseSwaggerExclude(this SwaggerGenOptions options) => options.DocumentFilter<SwaggerExcludeFilter>();

	/// <summary>
	/// Группировать действия по <see cref="SwaggerTagAttribute"/> (без него - по контроллеру); при непустом наборе тегов
	/// документировать только действия с этими тегами.
	/// </summary>
	public static void UseSwaggerTags(this SwaggerGenOptions options, params string[] tags)
	{
		options.TagActionsBy(api => [GetTag(api) ?? api.ActionDescriptor.RouteValues["controller"]]);

		if (tags.Length > 0)
			options.DocInclusionPredicate((_, api) => tags.Contains(GetTag(api)));
	}

	private static string? GetTag(ApiDescription api) => api.ActionDescriptor.EndpointMetadata.OfType<SwaggerTagAttribute>().LastOrDefault()?.Name;

	private sealed class SwaggerExcludeFilter : IDocumentFilter
	{
		public void Apply(OpenApiDocument document, DocumentFilterContext context)
		{
			foreach (var api in context.ApiDescriptions.Where(api => api.ActionDescriptor.EndpointMetadata.OfType<SwaggerExcludeAttribute>().Any()))
				document.Paths.Remove("/" + api.RelativePath?.TrimEnd('/'));
		}
	}
}
