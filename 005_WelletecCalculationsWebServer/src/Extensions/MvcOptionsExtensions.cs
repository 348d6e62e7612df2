using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.ModelBinding.Binders;

namespace Welletec.Calculations.Web.Server.Extensions;

internal static class MvcOptionsExtensions
{
	/// <summary>
	/// Adds the text/plain formatters and the Guid binders. The query binder goes before the catch-all Guid binder, as their
	/// comments require; both go after the body binder, so that a [FromBody] Guid is still read from the body.
	/// </summary>
	public static MvcOptions AddServerBinding(this MvcOptions options)
	{
		options.InputFormatters.Add(new TextPlainInputFormatter());
		options.OutputFormatters.Add(new TextPlainOutputFormatter());

		int index = options.ModelBinderProviders.IndexOf(options.ModelBinderProviders.OfType<BodyModelBinderProvider>().First()) + 1;
		options.ModelBinderProviders.Insert(index, new GuidFromQueryModelBinderProvider());
		options.ModelBinderProviders.Insert(index + 1, new GuidModelBinderProvider());

		return options;
	}
}

/// <summary>
/// Находит контроллеры сервера, в том числе объявленные как internal.
/// </summary>
internal class InternalControllerFeatureProvider : ControllerFeatureProvider
{
	protected override bool IsController(TypeInfo typeInfo) =>
		typeInfo.IsClass && !typeInfo.IsAbstract && !typeInfo.ContainsGenericParameters && typeof(ControllerBase).IsAssignableFrom(typeInfo);
}
