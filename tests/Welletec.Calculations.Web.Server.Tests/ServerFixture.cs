/*
 * Shared xUnit fixture for the "server" test collection. InitializeAsync first starts a helper web
 * app, then a common server fed from a JSON data file it writes, then creates a database, and only
 * then starts the calculations server and waits for the Normal state. Later steps need earlier
 * results: the data file embeds the helper's address, and the server's arguments need the common
 * server's address and the database location. Every started app and every database name is
 * recorded, so DisposeAsync can stop the apps and drop the databases. Tests get HttpClients for a
 * login through ClientAsync.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Builder;
using Npgsql;
using Welletec.Calculations.Web.Server.Repositories;
using Welletec.Data;
using Xunit;

namespace Welletec.Calculations.Web.Server.Tests;

/// <summary>
/// Binds the collection name used by [Collection("server")] to one fixture instance shared by its
/// test classes.
/// </summary>
[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<ServerFixture>;

/// <summary>
/// Starts the Polynom and common-server stand-ins and the server (on random ports, as in the README but in-process) over a
/// throw-away PostgreSQL database; drops every database it made.
/// </summary>
public sealed class ServerFixture : IAsyncLifetime
{
	/// <summary>
	/// Connection string for the local PostgreSQL server; CreateDatabaseAsync adds a Database part
	/// to it, and DisposeAsync connects through it to drop databases.
	/// </summary>
	public const string Postgres = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
	/// <summary>
	/// Admin is the role id given to the admin and other logins; Kit is the products kit of admin
	/// and user.
	/// </summary>
	private const string Admin = "8606E7B8-47E4-4CB6-AA29-F757E03492E8", Kit = "c1d0a6e2-7f3b-4e59-8a2d-5b9e1f4c7d30";
	/// <summary>
	/// Kept newest first, so DisposeAsync stops apps in the reverse order of their start.
	/// </summary>
	private readonly List<WebApplication> _Apps = [];
	private readonly List<string> _Databases = [];
	/// <summary>
	/// GetTempFileName creates the file at once; InitializeAsync overwrites it with the common
	/// server's data and DisposeAsync deletes it.
	/// </summary>
	private readonly string _DataFile = Path.GetTempFileName();

	/// <summary>
	/// Base addresses and the repository location, empty until InitializeAsync sets them.
	/// </summary>
	public string CommonServer { get; private set; } = "";
	public string Server { get; private set; } = "";
	public string Location { get; private set; } = "";

	public async Task InitializeAsync()
	{
		// Port 0 lets the system choose a free port, and StartAsync returns the address actually
		// bound.
		string polynom = await StartAsync(PolynomServer.Program.CreateApp([Path.Combine(AppContext.BaseDirectory, "polynom.json"), "--urls", "http://127.0.0.1:0"]));

		// Kit 1 names this server and Polynom; kit 2 names another calculations server.
		await File.WriteAllTextAsync(_DataFile, $$"""
			{"issuer": "test", "productsKitsTimestamp": 1000, "users": [
			  {"id": "{{Guid.NewGuid()}}", "login": "admin", "password": "admin", "name": "a", "roles": [{"id": "{{Admin}}", "name": "a"}], "productsKitId": "{{Kit}}"},
			  {"id": "{{Guid.NewGuid()}}", "login": "user", "password": "user", "name": "u", "roles": [{"id": "{{Guid.NewGuid()}}", "name": "u"}], "productsKitId": "{{Kit}}"},
			  {"id": "{{Guid.NewGuid()}}", "login": "other", "password": "other", "name": "o", "roles": [{"id": "{{Admin}}", "name": "a"}], "productsKitId": "{{Guid.Empty}}"}],
			 "productsKits": [
			  {"id": "{{Kit}}", "name": "k1", "products": [
			    {"id": "61632E66-61D6-41D3-A99C-C6A5BB05F1C8", "webServer": {"remoteAddress": "http://127.0.0.1:1", "identifier": "test-server"} },
			    {"id": "27188154-5086-4F1D-AE78-B63914F4ACC0", "webServer": {"remoteAddress": "{{polynom}}", "identifier": "p"}, "database": {"configuration": "MDM"} }]},
			  {"id": "{{Guid.Empty}}", "name": "k2", "products": [
			    {"id": "61632E66-61D6-41D3-A99C-C6A5BB05F1C8", "webServer": {"remoteAddress": "http://127.0.0.1:1", "identifier": "another-server"} }]}]}
			""");
		// The global:: prefix is needed because inside this class CommonServer names the property.
		CommonServer = await StartAsync(global::CommonServer.Program.CreateApp([_DataFile, "--urls", "http://127.0.0.1:0"]));

		// Location must be set before StartServerAsync, which passes it as the repository
		// location.
		Location = await CreateDatabaseAsync();
		Server = await StartServerAsync();
		await WaitForStateAsync(ServerState.Normal);
	}

	/// <summary> Starts a server with the fixture's settings; the given arguments come last and override them </summary>
	public Task<string> StartServerAsync(params string[] settings) => StartAsync(Program.CreateApp(["--urls", "http://127.0.0.1:0", "--identifier=test-server",
		$"--commonServer:remoteAddress={CommonServer}", $"--commonServer:localAddress={CommonServer}", $"--repository:location={Location}", .. settings]));

	public async Task DisposeAsync()
	{
		// Apps are stopped before databases are dropped, and ClearAllPools closes pooled
		// connections that would otherwise keep sessions open.
		foreach (var app in _Apps)
			await app.DisposeAsync();

		NpgsqlConnection.ClearAllPools();
		await using var connection = new NpgsqlConnection(Postgres);
		await connection.OpenAsync();
		foreach (var database in _Databases)
			await new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)", connection).ExecuteNonQueryAsync();
		File.Delete(_DataFile);
	}

	/// <summary> A new database with the current schema; dropped at the end </summary>
	public async Task<string> CreateDatabaseAsync(bool create = true)
	{
		// The N format gives 32 hex digits without dashes, so each call gets a fresh, valid name.
		string name = $"calc_test_{Guid.NewGuid():N}";
		// Registered before any creation, so the name is dropped at dispose even when create is
		// false.
		_Databases.Add(name);
		string location = $"postgresql://{Postgres};Database={name}";
		if (create)
			await RepositoryManagerFactory.Create(new RepositoryLocation(location)).CreateAsync(default);
		return location;
	}

	public async Task<HttpClient> ClientAsync(string? login)
	{
		// A null login leaves the client without an Authorization header.
		var client = new HttpClient { BaseAddress = new Uri(Server) };
		if (login != null)
		{
			// Signs in at the common server with the login as its own password, matching the users
			// in the data file.
			using var response = await new HttpClient().PostAsJsonAsync($"{CommonServer}/api/authentication/sign-in", new { login, password = login });
			var session = await response.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<Session>();
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", session!.AccessToken);
		}
		return client;
	}

	public async Task WaitForStateAsync(ServerState state, string? server = null)
	{
		using var client = new HttpClient { BaseAddress = new Uri(server ?? Server) };
		// Polls every 100 ms, up to 300 times (about 30 s), comparing the reported number with the
		// enum's value.
		for (int i = 0; i < 300; i++)
		{
			var description = await client.GetFromJsonAsync<Description>("api/description");
			if (description!.State == (int)state)
				return;
			await Task.Delay(100);
		}
		throw new TimeoutException($"The server did not reach {state}.");
	}

	private async Task<string> StartAsync(WebApplication app)
	{
		// Recorded before starting, so an app that fails in StartAsync is still disposed.
		_Apps.Insert(0, app);
		await app.StartAsync();
		// After StartAsync the app's Urls hold the bound address, port included.
		return app.Urls.First();
	}

	/// <summary>
	/// Only the access token is read from the sign-in reply.
	/// </summary>
	private sealed record Session(string AccessToken);

	private sealed record Description(int State);
}
