using System;
using System.Linq;
using System.Security.Claims;

namespace Welletec.Calculations.Web.Server
{
	/// <summary> Раширения для <see cref="ClaimsPrincipal"/> </summary>
	internal static class ClaimsPrincipalExtensions
	{
		/// <summary> Проверить наличие роли </summary>
		public static bool HasRole(this ClaimsPrincipal principal, string name)
		{
			// Only claims of each identity's own RoleClaimType are checked, so the role claim type
			// configured per identity applies.
			var claims = principal.Identities.SelectMany(item => item.Claims.Where(claim => claim.Type == item.RoleClaimType));
			// This is a case-insensitive substring test, so a role value that contains the name
			// anywhere inside it also matches.
			return claims.Any(item => item.Value.Contains(name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary> Проверить, является ли текущий пользователь администратором </summary>
		public static bool HasAdministratorsRole(this ClaimsPrincipal principal)
		{
			// The "N" format is 32 hex digits with no hyphens, so role claims must carry the IDs
			// in that form.
			return principal.HasRole(Globals.AdministratorsRoleId.ToString("N")) || principal.HasRole(Globals.MatNormAdministratorsRoleId.ToString("N"));
		}
	}
}
