// Stand-in for the maker's Welletec.Common.Web.Extensions: turning an error answer of a web API into an exception, and reading
// the bearer token of a request.
using System.Net.Http.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Welletec.Common.Web.Client;

namespace Welletec.Common.Web.Extensions;

/// <summary>Расширения для работы с веб-сервисами.</summary>
public static class WebExtensions
{
	/// <summary>Исключение по ответу веб-сервиса с ошибкой.</summary>
	/// <remarks>Тело ответа читается как ProblemDetails; ответ 400 или 422 дает <see cref="ValidationException"/> с ошибками по полям.</remarks>
	/// <param name="response">Ответ с кодом ошибки.</param>
	/// <param name="cancellationToken">Маркер отмены операции.</param>
	public static async Task<WebApiClientException> ToWebApiClientExceptionAsync( this HttpResponseMessage response, CancellationToken cancellationToken = default )
	{
		var statusCode = (int)response.StatusCode;
		ValidationProblemDetails? problem = null;
		try
		{
			if( response.Content.Headers.ContentLength != 0 )
				problem = await response.Content.ReadFromJsonAsync<ValidationProblemDetails>( cancellationToken );
		}
		catch( Exception ex ) when( ex is System.Text.Json.JsonException or NotSupportedException )
		{
			// The body is not a problem description: the status alone describes the error.
		}
		var message = problem?.Detail ?? problem?.Title ?? $"{statusCode} {response.ReasonPhrase}";
		var errors = problem?.Errors.Count > 0 ? problem.Errors : null;
		return statusCode is StatusCodes.Status400BadRequest or StatusCodes.Status422UnprocessableEntity
			? new ValidationException( statusCode, message, errors )
			: new WebApiClientException( statusCode, message );
	}

	/// <summary>Маркер доступа JWT из заголовка Authorization ("Bearer ...") либо <see langword="null"/>.</summary>
	public static string? GetJwtAccessToken( this IHeaderDictionary headers )
	{
		var value = headers.Authorization.ToString();
		const string scheme = "Bearer ";
		return value.StartsWith( scheme, StringComparison.OrdinalIgnoreCase ) ? value[scheme.Length..].Trim() : null;
	}
}
