/*
 * Binds a Guid action parameter from the query string, first trying the whole raw query string as
 * a Guid and then the query parameter named after the field. It acts only for Guid models whose
 * binding source is unspecified or accepts query data, and GuidFromQueryModelBinderProvider
 * creates it for such parameters.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Welletec.Calculations.Web.Server;

/// <summary>
/// Специализированный биндер для распознавания и обработки <see cref="Guid"/> значений из строки запроса.
/// </summary>
public class GuidFromQueryModelBinder : IModelBinder
{
	/// <summary>
	/// Привязывает значение модели из строки запроса.
	/// </summary>
	/// <param name="bindingContext">Контекст привязки.</param>
	public Task BindModelAsync(ModelBindingContext bindingContext)
	{
		// Returning without setting Result leaves the binding unset rather than failed.
		if (bindingContext.ModelType != typeof(Guid))
			return Task.CompletedTask;

		if (bindingContext.BindingSource != null && !bindingContext.BindingSource.CanAcceptDataFrom(BindingSource.Query))
			return Task.CompletedTask;

		var request = bindingContext.ActionContext.HttpContext.Request;

		// An absent query string marks the binding as failed instead of leaving it unset.
		if (!request.QueryString.HasValue)
		{
			bindingContext.Result = ModelBindingResult.Failed();
			return Task.CompletedTask;
		}

		// Example: for ?id=<guid> with FieldName id, the raw value is not a bare Guid, so the id
		// parameter is parsed instead; a missing or unparsable parameter ends in a failed result.
		if (Guid.TryParse(request.QueryString.Value, out var value))
		{
			bindingContext.Result = ModelBindingResult.Success(value);
		}
		else if (!string.IsNullOrEmpty(request.Query[bindingContext.FieldName]) && Guid.TryParse(request.Query[bindingContext.FieldName], out var fieldValue))
		{
			bindingContext.Result = ModelBindingResult.Success(fieldValue);
		}
		else
		{
			bindingContext.Result = ModelBindingResult.Failed();
		}

		return Task.CompletedTask;
	}
}
