using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Welletec.Calculations.Web.Server;

/// <summary>
/// Специализированный провайдер для + <see cref="GuidFromQueryModelBinder"/>.
/// </summary>
public class GuidFromQueryModelBinderProvider : IModelBinderProvider
{
	/// <summary>
	/// Возвращает специализированный биндер, если указанный параметр завпроса является <see cref="Guid"/>.
	/// </summary>
	/// <param name="context">Контекст создания привязки.</param>
	public IModelBinder? GetBinder(ModelBinderProviderContext context)
	{
		// Only parameters whose source explicitly accepts the query are handled; a null binding
		// source yields no binder.
		if (context.BindingInfo.BindingSource != null &&
			context.BindingInfo.BindingSource.CanAcceptDataFrom(BindingSource.Query) &&
			context.Metadata.ModelType == typeof(Guid))
		{
			return new GuidFromQueryModelBinder();
		}

		return null;
	}
}
