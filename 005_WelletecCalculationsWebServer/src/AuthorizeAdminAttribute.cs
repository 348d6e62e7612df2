/*
 * Rejects any request to the marked controller or action whose user fails the
 * HasAdministratorsRole check by throwing AccessDeniedException during authorization, and
 * otherwise lets it through.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Welletec.Calculations.Web.Server;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class AuthorizeAdminAttribute : Attribute, IAsyncAuthorizationFilter
{
	public Task OnAuthorizationAsync(AuthorizationFilterContext context)
	{
		if (context.HttpContext.User.HasAdministratorsRole() == false)
			throw new AccessDeniedException();

		return Task.CompletedTask;
	}
}
