/*
 * Turns an AccessDeniedException that reaches the exception-handling middleware (registered in
 * Program with AddExceptionHandler and UseExceptionHandler) into a 403 problem-details response.
 * Any other exception is passed on untouched.
 */
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Mvc;

namespace Welletec.Calculations.Web.Server.Middleware;

/// <summary>
/// Отвечает 403 на <see cref="AccessDeniedException"/>, которое бросает <see cref="AuthorizeAdminAttribute"/>.
/// </summary>
internal class AccessDeniedExceptionHandler(IProblemDetailsService problemDetailsService) : IExceptionHandler
{
	public async ValueTask<bool> TryHandleAsync(HttpContext httpContext, Exception exception, CancellationToken cancellationToken)
	{
		// Returning false lets the next registered handler or the middleware's default handling
		// deal with the exception.
		if (exception is not AccessDeniedException)
			return false;

		// The status is set before writing because TryWriteAsync writes the body. The same code is
		// repeated inside ProblemDetails for the JSON body.
		httpContext.Response.StatusCode = StatusCodes.Status403Forbidden;

		// The result is whatever the problem-details service reports. If no writer accepts the
		// request (for example, because of its Accept header), false goes back and the middleware
		// carries on as if unhandled.
		return await problemDetailsService.TryWriteAsync(new ProblemDetailsContext
		{
			HttpContext = httpContext,
			Exception = exception,
			ProblemDetails = new ProblemDetails { Status = StatusCodes.Status403Forbidden, Detail = exception.Message },
		});
	}
}
