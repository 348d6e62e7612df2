using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Microsoft.AspNetCore.Builder;
using Npgsql;
using Welletec.Avalonia;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.Web.Server.Repositories;
using Welletec.Common.Web.Integration.AUI;
using Welletec.Data;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(Welletec.Calculations.UI.Tests.EditorFixture))]
[assembly: AvaloniaTestIsolation(AvaloniaTestIsolationLevel.PerAssembly)]
// One server, one application and one signed-in editor serve every test: the tests do not interleave.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welletec.Calculations.UI.Tests;

/// <summary>
/// The collection of the editor's tests: a test class joins it with [Collection(EditorCollection.Name)] and takes the fixture.
/// </summary>
[CollectionDefinition(Name)]
public sealed class EditorCollection : ICollectionFixture<EditorFixture>
{
	public const string Name = "Editor";
}

/// <summary>
/// Starts the Polynom and common-server stand-ins and the calculations server (on a throw-away PostgreSQL database) in this
/// process on free ports, writes the editor's settings for them, and signs the editor in as the program does.
/// </summary>
public sealed class EditorFixture : IAsyncLifetime
{
	const string PostgreSql = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Pooling=false";

	readonly List<WebApplication> _Apps = [];

	readonly string _Directory = Directory.CreateTempSubdirectory("calc-ui-tests-").FullName;

	/// <summary>The editor's own application on the headless platform.</summary>
	public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<TestApp>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

	public string DatabaseName { get; } = "calc_ui_test_" + Guid.NewGuid().ToString("N");

	public string DatabaseLocation => $"postgresql://{PostgreSql};Database={DatabaseName}";

	public Uri CommonServerAddress { get; private set; }

	public Uri ServerAddress { get; private set; }

	public async Task InitializeAsync()
	{
		var polynom = await StartAsync(PolynomServer.Program.CreateApp, Path.Combine(AppContext.BaseDirectory, "polynom-server.json"));

		// The sample users and products kit, with the addresses of this run.
		var serverPort = GetFreePort();
		ServerAddress = new Uri($"http://127.0.0.1:{serverPort}");
		var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "common-server.json")))!;
		foreach (var product in data["productsKits"]!.AsArray().SelectMany(kit => kit!["products"]!.AsArray()))
			product!["webServer"]!["remoteAddress"] = Guid.Parse(product["id"]!.GetValue<string>()) == Globals.PolynomId
				? polynom.ToString().TrimEnd('/') : ServerAddress.ToString().TrimEnd('/');
		var dataPath = Path.Combine(_Directory, "common-server.json");
		File.WriteAllText(dataPath, data.ToJsonString());
		CommonServerAddress = await StartAsync(CommonServer.Program.CreateApp, dataPath);

		await RepositoryManagerFactory.Create(new RepositoryLocation(DatabaseLocation)).CreateAsync(CancellationToken.None);
		await StartAsync(Web.Server.Program.CreateApp, $"--urls={ServerAddress}", "--identifier=calculations-server",
			$"--commonServer:remoteAddress={CommonServerAddress}", $"--commonServer:localAddress={CommonServerAddress}",
			$"--repository:location={DatabaseLocation}");
		await WaitForServerStateAsync(1);
	}

	public async Task DisposeAsync()
	{
		foreach (var app in _Apps)
		{
			await app.StopAsync();
			await app.DisposeAsync();
		}

		await using var connection = new NpgsqlConnection(PostgreSql + ";Database=postgres");
		await connection.OpenAsync();
		await using var command = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{DatabaseName}\" WITH (FORCE)", connection);
		await command.ExecuteNonQueryAsync();
		Directory.Delete(_Directory, true);
	}

	/// <summary>
	/// Writes the editor's settings (the common-server stand-in, a free local-host port) and points the editor at them.
	/// </summary>
	public void WriteSettings()
	{
		Configuration.FilePath = Path.Combine(_Directory, "Welletec.Calculations.Editor.config");
		File.WriteAllText(Configuration.FilePath, new JsonObject
		{
			["CommonServerAddress"] = CommonServerAddress.ToString(),
			["Integration"] = new JsonObject { ["LocalHostPort"] = GetFreePort() }
		}.ToJsonString());
	}

	/// <summary>
	/// Shows the editor's main window, whose main view signs in on loading, and signs in as the administrator once;
	/// returns the execution context the main view has set.
	/// </summary>
	internal async Task<ExecutionContext> SignInAsync()
	{
		var window = Application.Current.GetMainWindow()!;
		if (!window.IsVisible)
		{
			WriteSettings();
			window.Show();
			await CompleteSignInAsync("admin", "admin");
		}

		var view = window.GetVisualDescendants().OfType<MainView>().Single();
		await WaitAsync(() => view.State != StatefulViewState.Initializing, "the main view has loaded");
		Assert.True(view.State == StatefulViewState.Normal, view.StateDescription);
		return Application.Current.GetExecutionContext();
	}

	/// <summary>
	/// Fills the sign-in dialog that the main window owns with the login and the password and presses its OK button.
	/// </summary>
	public static async Task CompleteSignInAsync(string login, string password)
	{
		var window = Application.Current.GetMainWindow()!;
		AuthenticationDialog dialog = null;
		Button ok = null;
		await WaitAsync(() => (ok = (dialog = window.OwnedWindows.OfType<AuthenticationDialog>().LastOrDefault())?.GetVisualDescendants()
			.OfType<Button>().FirstOrDefault(button => button.Name == "PART_OkButton")) != null, "the sign-in dialog");

		var boxes = dialog.GetLogicalDescendants().OfType<TextBox>().ToList();
		boxes.Single(box => box.PasswordChar == default).Text = login;
		boxes.Single(box => box.PasswordChar != default).Text = password;
		ok.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
	}

	/// <summary>Waits, at most 30 s, until the condition holds, running the UI thread's jobs meanwhile.</summary>
	public static async Task WaitAsync(Func<bool> condition, string what)
	{
		for (var stopwatch = Stopwatch.StartNew(); !condition(); await Task.Delay(20))
		{
			Dispatcher.UIThread.RunJobs();
			if (stopwatch.Elapsed > TimeSpan.FromSeconds(30))
				throw new TimeoutException($"Timed out waiting for {what}.");
		}
	}

	/// <summary>Waits for the visible dialog of the type that the main window owns, directly or through another dialog.</summary>
	public static async Task<T> DialogAsync<T>() where T : Window
	{
		T dialog = null;
		await WaitAsync(() => (dialog = Owned(Application.Current.GetMainWindow()!).OfType<T>().LastOrDefault(window => window.IsVisible)) != null, typeof(T).Name);
		return dialog;
	}

	static IEnumerable<Window> Owned(Window window) => window.OwnedWindows.SelectMany(owned => Owned(owned).Prepend(owned));

	/// <summary>Presses the named button of the dialog (the default one when no name is given).</summary>
	public static void Click(Window dialog, string? button) =>
		dialog.GetVisualDescendants().OfType<Button>().Single(item => button == null ? item.IsDefault : item.Name == button).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

	/// <summary>Presses the named button of the dialog (the default one when no name is given) and waits for it to close.</summary>
	public static async Task CloseAsync(Window dialog, string? button)
	{
		Click(dialog, button);
		await WaitAsync(() => !dialog.IsVisible, dialog.GetType().Name + " to close");
	}

	/// <summary>Answers the message dialog with its default button.</summary>
	public static async Task AnswerAsync() => await CloseAsync(await DialogAsync<Welletec.Avalonia.Dialogs.MessageDialog>(), null);

	/// <summary>
	/// Runs the steps with the editor signed in as the user who is no administrator, so the server refuses every change;
	/// then signs the administrator in again.
	/// </summary>
	public static async Task AsNonAdministratorAsync(Func<Task> steps)
	{
		var manager = Application.Current.GetExecutionContext().AuthenticationManager;
		Assert.True(await manager.SignInAsync("user", "user"));
		try
		{
			await steps();
			// The refused command ends after its message is answered.
			await Task.Delay(300);
			await WaitAsync(() => true, "the UI thread's jobs");
		}
		finally
		{
			Assert.True(await manager.SignInAsync("admin", "admin"));
		}
	}

	/// <summary>Waits, at most 30 s, until the server reports the state (0 initialization, 1 normal, 2 maintenance).</summary>
	public async Task WaitForServerStateAsync(int state)
	{
		using var client = new HttpClient { BaseAddress = ServerAddress };
		for (var stopwatch = Stopwatch.StartNew(); ; await Task.Delay(50))
		{
			var description = await client.GetFromJsonAsync<JsonObject>("api/description");
			if (description!["state"]!.GetValue<int>() == state)
				return;
			if (stopwatch.Elapsed > TimeSpan.FromSeconds(30))
				throw new TimeoutException($"The server stays in the state {description["state"]}.");
		}
	}

	async Task<Uri> StartAsync(Func<string[], WebApplication> create, params string[] args)
	{
		var app = create(args.Any(arg => arg.StartsWith("--urls")) ? args : [.. args, "--urls=http://127.0.0.1:0"]);
		_Apps.Add(app);
		await app.StartAsync();
		return new Uri(app.Urls.First());
	}

	static int GetFreePort()
	{
		using var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		return ((IPEndPoint)listener.LocalEndpoint).Port;
	}
}

/// <summary>
/// The editor's application under the desktop lifetime, for which it creates its main window (not shown until a sign-in).
/// </summary>
public class TestApp : Editor.App
{
	public override void RegisterServices()
	{
		ApplicationLifetime = new ClassicDesktopStyleApplicationLifetime { ShutdownMode = ShutdownMode.OnExplicitShutdown };
		base.RegisterServices();
	}
}
