/*
 * Supplies a GuidModelBinder for every Guid-typed model; any other type or a null context returns
 * null.
 */
using System;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Welletec.Calculations.Web.Server;

internal class GuidModelBinderProvider : IModelBinderProvider
{
	public IModelBinder? GetBinder(ModelBinderProviderContext? context)
	{
		if (context?.Metadata.ModelType == typeof(Guid))
			return new GuidModelBinder();

		return null;
	}
}
