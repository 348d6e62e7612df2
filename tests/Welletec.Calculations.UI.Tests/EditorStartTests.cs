/*
 * Tests the editor's start against the fixture's in-process servers. Each test first signs in
 * through the shared main window. Then it either checks the resulting context, or writes fresh
 * settings and starts a second ExecutionContext.CreateAsync, answering its sign-in dialog as the
 * plain user or while the server is in maintenance mode.
 */
using Avalonia;
using Avalonia.Headless.XUnit;
using Welletec.Avalonia;
using Welletec.Common.Web.Integration;
using Xunit;

namespace Welletec.Calculations.UI.Tests;

/// <summary>
/// The editor's start (ExecutionContext.CreateAsync): sign-in, the administrator check, the server's state.
/// </summary>
[Collection(EditorCollection.Name)]
public class EditorStartTests(EditorFixture fixture)
{
	[AvaloniaFact]
	public async Task AdministratorSignInReachesTheMainView()
	{
		var context = await fixture.SignInAsync();

		Assert.Equal("admin", context.AuthenticationManager.UserSession.Login);
		// The help base address lies under the calculations server's own address, trimmed of its
		// trailing slash so the two join with a single slash.
		Assert.Equal($"{fixture.ServerAddress.ToString().TrimEnd('/')}/help/calculations-editor/",
			Application.Current!.GetValue(HtmlHelpProvider.BaseAddressProperty));
		Assert.True(context.LocalHost.IsActive);
	}

	[AvaloniaFact]
	public async Task NonAdministratorIsRefused()
	{
		await fixture.SignInAsync();
		// The second start gets its own settings file with a newly chosen local-host port.
		fixture.WriteSettings();

		// The creation is not awaited yet: it is observed only after its sign-in dialog has been
		// answered on the next line.
		var creating = ExecutionContext.CreateAsync(CancellationToken.None);
		await EditorFixture.CompleteSignInAsync("user", "user");

		await Assert.ThrowsAsync<AccessDeniedException>(() => creating);
	}

	[AvaloniaFact]
	public async Task ServerInMaintenanceModeIsRefused()
	{
		var context = await fixture.SignInAsync();
		// The client carries the signed-in administrator's session to call the administration API
		// directly.
		using var client = new AuthenticatedHttpClient(context.AuthenticationManager) { BaseAddress = fixture.ServerAddress };
		(await client.PostAsync("api/administration/server/switch-to-maintenance-mode", null)).EnsureSuccessStatusCode();
		try
		{
			fixture.WriteSettings();
			var creating = ExecutionContext.CreateAsync(CancellationToken.None);
			await EditorFixture.CompleteSignInAsync("admin", "admin");

			var exception = await Assert.ThrowsAsync<InvalidOperationException>(() => creating);
			Assert.Contains("обслуживания", exception.Message);
		}
		finally
		{
			(await client.PostAsync("api/administration/server/switch-to-normal-mode", null)).EnsureSuccessStatusCode();
			// Switching back is only requested; waiting for state 1 (normal) keeps later tests
			// from meeting a server still in maintenance.
			await fixture.WaitForServerStateAsync(1);
		}
	}
}
