/*
 * Reads the raw common authorization header and resolves the current user's Guid, first from the
 * principal's "nameidentifier" claim and otherwise from the same claim inside the request's JWT
 * access token.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security;
using System.Security.Claims;

using Welletec.Common.Web.Extensions;

using Microsoft.AspNetCore.Http;

namespace Welletec.Calculations.Web.Server
{
	/// <summary> Расширения для контекста HTTP-запроса </summary>
	static class HttpContextExtensions
	{
		/// <summary> Получить "авторизацию" </summary>
		public static string GetAuthorization(this HttpContext httpContext)
		{
			// An absent header gives an empty string rather than null.
			return httpContext.Request.Headers[Globals.CommonAuthHeader].ToString();
		}

		/// <summary> Получить ID текущего пользователя </summary>
		public static Guid? GetUserId(this HttpContext httpContext)
		{
			string userIdString = httpContext.User.FindFirstValue("nameidentifier");
			if (!string.IsNullOrWhiteSpace(userIdString) && Guid.TryParse(userIdString, out var id))
				return id;

			var token = httpContext.Request.Headers.GetJwtAccessToken();
			if (string.IsNullOrEmpty(token))
				return null;

			// ReadJwtToken only decodes the token without validating it, and it throws on a
			// malformed token instead of returning null.
			var handler = new JwtSecurityTokenHandler();
			var jwtToken = handler.ReadJwtToken(token);
			if (jwtToken?.Claims is null)
				return null;

			userIdString = jwtToken.Claims.FirstOrDefault(item => item.Type == "nameidentifier")?.Value;
			if (string.IsNullOrWhiteSpace(userIdString) || !Guid.TryParse(userIdString, out var userId))
				return null;

			return userId;
		}
	}
}
