using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Welletec.Calculations.Web.Server;

/// <summary>
/// Привязка к идентификатору <see cref="Guid"/> произвольного вида <see langword="string"/>.
/// </summary>
public class GuidModelBinder : IModelBinder
{
	/// <summary>
	/// Привязать значение к модели.
	/// </summary>
	/// <param name="bindingContext">Контекст привязки.</param>
	public Task BindModelAsync(ModelBindingContext bindingContext)
	{
		// An unparsable or missing value binds successfully as Guid.Empty, so validation never
		// reports an error for it; callers must check for empty.
		var value = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);

		if (Guid.TryParse(value.FirstValue, out var guid))
			bindingContext.Result = ModelBindingResult.Success(guid);
		else
			bindingContext.Result = ModelBindingResult.Success(Guid.Empty);

		return Task.CompletedTask;
	}
}
