/*
 * Adds products-kit checks to JWT bearer authentication. After a token passes standard validation,
 * TokenValidated requires a pkid claim holding a Guid, may refresh ProductsKitsManager from the
 * pkts timestamp claim, and checks that the found kit describes a web server for Globals.MatNormId
 * whose identifier equals the configured one; each failure calls Fail with a
 * ProductsKitValidationException. Challenge then turns failures into a problem-details body: 403
 * for those exceptions and 401 for everything else, including a missing or invalid token.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;
using Welletec.Calculations.Web.Server.Features.Configuration;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;

namespace Welletec.Calculations.Web.Server;

internal class JwtTokenEvents : JwtBearerEvents
{
	public override async Task TokenValidated(TokenValidatedContext context)
	{
		// The match is case-sensitive and returns before base.TokenValidated, so administration
		// paths skip every kit check below.
		if (context.HttpContext.Request.Path.Value?.StartsWith("/api/administration") == true) // для запросов администратора нет jwt с данными о комплекте
			return;

		// Only the first pkid claim counts; an absent or empty value fails the token.
		string? pkidClaim = context.Principal?.Claims.FirstOrDefault(item => item.Type == "pkid")?.Value;

		if (string.IsNullOrEmpty(pkidClaim))
		{
			context.Fail(new ProductsKitValidationException(Resources.ProductsKitIdNotSpecified));
			return;
		}

		if (Guid.TryParse(pkidClaim, out var pkid) == false)
		{
			context.Fail(new ProductsKitValidationException(Resources.ProductsKitIdHasInvalidFormat));
			return;
		}

		var productsKitsManager = context.HttpContext.RequestServices.GetRequiredService<ProductsKitsManager>();

		string? pktsClaim = context.Principal?.Claims.FirstOrDefault(item => item.Type == "pkts")?.Value;

		// pkts is read as Unix milliseconds; if it is missing or not a long, no update is made.
		// The update is awaited, so GetProductsKit below runs only after it completes.
		if (string.IsNullOrEmpty(pktsClaim) == false && long.TryParse(pktsClaim, out long pktsValue))
		{
			var timestamp = DateTimeOffset.FromUnixTimeMilliseconds(pktsValue);

			await productsKitsManager.UpdateAsync(timestamp);
		}

		var productsKit = productsKitsManager.GetProductsKit(pkid);

		// A kit that is not found fails the token, which Challenge answers with 403.
		if (productsKit == null)
		{
			context.Fail(new ProductsKitValidationException(Resources.ProductsKitNotFound));
			return;
		}

		var description = productsKit.GetProduct(Globals.MatNormId);

		if (description == null || description.WebServer == null)
		{
			context.Fail(new ProductsKitValidationException(Resources.ProductsKitDoesNotContainServerDescription));
			return;
		}

		var serverConfig = context.HttpContext.RequestServices.GetRequiredService<Configuration.ServerConfig>();

		// A token whose kit names another server instance is rejected even when every other check
		// passes.
		if (serverConfig.Identifier != description.WebServer.Identifier)
		{
			context.Fail(new ProductsKitValidationException(Resources.ServerIdentifierDoesNotMatchTheIdentifierFromCurrentProductsKit));
			return;
		}

		await base.TokenValidated(context);
	}

	public override Task Challenge(JwtBearerChallengeContext context)
	{
		// HandleResponse stops the handler's default challenge, so the problem-details body
		// written below is the whole response.
		context.HandleResponse();

		var httpContext = context.HttpContext;
		var routeData = httpContext.GetRouteData();
		// ObjectResult needs an ActionContext to execute; an empty ActionDescriptor suffices
		// because this runs outside any controller action.
		var actionContext = new ActionContext(httpContext, routeData, new Microsoft.AspNetCore.Mvc.Abstractions.ActionDescriptor());
		var problemDetailsFactory = httpContext.RequestServices.GetRequiredService<ProblemDetailsFactory>();

		int errorCode;
		ProblemDetails problemDetails;

		// AuthenticateFailure is the exception given to Fail in TokenValidated; the third argument
		// is the title, so kit failures carry invalid_products_kit as title and the exception
		// message as detail.
		if (context.AuthenticateFailure is ProductsKitValidationException)
		{
			errorCode = StatusCodes.Status403Forbidden;
			problemDetails = problemDetailsFactory.CreateProblemDetails(httpContext, statusCode: errorCode, "invalid_products_kit", detail: context.AuthenticateFailure.Message);
		}
		else
		{
			errorCode = StatusCodes.Status401Unauthorized;
			problemDetails = problemDetailsFactory.CreateProblemDetails(httpContext, statusCode: errorCode, Resources.AuthorizationRequred);
		}

		var result = new ObjectResult(problemDetails)
		{
			StatusCode = errorCode,
		};

		// Executing the result lets the registered output formatter serialize the problem details
		// with the chosen status code.
		return result.ExecuteResultAsync(actionContext);
	}
}
