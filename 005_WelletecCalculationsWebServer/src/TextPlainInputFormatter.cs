using System.Text;
using Microsoft.AspNetCore.Mvc.Formatters;

namespace Welletec.Calculations.Web.Server;

/// <summary>
/// Читает тело запроса text/plain как строку или идентификатор <see cref="Guid"/>.
/// </summary>
internal class TextPlainInputFormatter : TextInputFormatter
{
	public TextPlainInputFormatter()
	{
		SupportedMediaTypes.Add("text/plain");
		SupportedEncodings.Add(Encoding.UTF8);
		SupportedEncodings.Add(Encoding.Unicode);
	}

	protected override bool CanReadType(Type type) => type == typeof(string) || type == typeof(Guid);

	/// <summary> An empty text/plain body is an empty string, which the actions check themselves </summary>
	public override Task<InputFormatterResult> ReadAsync(InputFormatterContext context) =>
		context.HttpContext.Request.ContentLength == 0 && context.ModelType == typeof(string) ? InputFormatterResult.SuccessAsync(string.Empty) : base.ReadAsync(context);

	public override async Task<InputFormatterResult> ReadRequestBodyAsync(InputFormatterContext context, Encoding encoding)
	{
		using var reader = new StreamReader(context.HttpContext.Request.Body, encoding);
		string text = await reader.ReadToEndAsync();

		if (context.ModelType == typeof(string))
			return await InputFormatterResult.SuccessAsync(text);

		return Guid.TryParse(text.Trim(), out var id) ? await InputFormatterResult.SuccessAsync(id) : await InputFormatterResult.FailureAsync();
	}
}

/// <summary>
/// Пишет ответ text/plain из значения, отличного от строки (например, числа), его текстом.
/// </summary>
internal class TextPlainOutputFormatter : TextOutputFormatter
{
	public TextPlainOutputFormatter()
	{
		SupportedMediaTypes.Add("text/plain");
		SupportedEncodings.Add(Encoding.UTF8);
	}

	protected override bool CanWriteType(Type? type) => type != null && type != typeof(string);

	public override Task WriteResponseBodyAsync(OutputFormatterWriteContext context, Encoding selectedEncoding) =>
		context.HttpContext.Response.WriteAsync(Convert.ToString(context.Object, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty, selectedEncoding);
}
