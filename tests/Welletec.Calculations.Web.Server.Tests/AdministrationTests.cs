/*
 * Exercises the calculations server's administration features through HTTP clients from the shared
 * server fixture. It covers the maintenance synchronization, the global configuration, the switch
 * between normal and maintenance mode, and repository creation, status, backup and restore.
 * Long-running work is observed with PollAsync. Two tests run the synchronization operation
 * directly on the fixture's database with an HTTP factory whose requests never finish, so they can
 * stop it at a known point.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using Welletec.Calculations.Web.Client;
using Welletec.Calculations.Web.DataModels;
using Welletec.Calculations.Web.Server.Features.Administration;
using Welletec.Calculations.Web.Server.Features.Configuration;
using Welletec.Calculations.Web.Server.Features.Directory;
using Welletec.Calculations.Web.Server.Repositories;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.DataModels;
using Welletec.Data;
using Welletec.Data.Manipulation;
using Xunit;

namespace Welletec.Calculations.Web.Server.Tests;

/// <summary> Maintenance operations, global configuration, server mode and repository administration </summary>
[Collection("server")]
public class AdministrationTests(ServerFixture fixture)
{
	/// <summary>
	/// Identifies the synchronization operation to the maintenance client's start and read calls.
	/// </summary>
	private static readonly Guid _Synchronization = new("367E03CD-C090-4168-8A1C-4AEBEB61048A");

	private static StringContent Text(string text) => new(text, Encoding.UTF8, "text/plain");

	/// <summary>
	/// Returns the first value that done accepts. With 200 tries and 50 ms pauses it gives up after
	/// about 10 s of waiting and throws TimeoutException.
	/// </summary>
	private static async Task<T> PollAsync<T>(Func<Task<T>> read, Func<T, bool> done)
	{
		for (int i = 0; i < 200; i++)
		{
			var value = await read();
			if (done(value))
				return value;
			await Task.Delay(50);
		}
		throw new TimeoutException();
	}

	[Fact]
	public async Task Synchronization_UpdatesGuideParametersFromPolynomDefinitions()
	{
		var client = await fixture.ClientAsync("admin");
		var directory = new DirectoryClient(client);
		var calculation = new CalculationDto { Name = "Справочник" };
		await directory.Calculations.CreateAsync(calculation);
		// Two guide parameters: the synchronization is expected to fill in the first one's type
		// and reference and to leave the second one's reference empty.
		var known = new ParameterDto { CalculationId = calculation.Id, Name = "Сортамент", Designation = "S", ValueSource = new GuideValueSourceDto() };
		var unknown = new ParameterDto { CalculationId = calculation.Id, Name = "Нет в справочнике", Designation = "N", ValueSource = new GuideValueSourceDto() };
		await directory.Parameters.CreateAsync(known);
		await directory.Parameters.CreateAsync(unknown);

		var maintenance = new MaintenanceClient(client);
		await maintenance.StartOperationAsync(_Synchronization);
		// The operation runs in the background, so it is read until it leaves InProgress.
		var operation = await PollAsync(() => maintenance.GetOperationByIdAsync(_Synchronization), item => item!.State != OperationState.InProgress);

		Assert.Equal(OperationState.Completed, operation!.State);
		var updated = (await directory.Parameters.GetByIdAsync(known.Id))!;
		Assert.Equal(ParameterValueType.String, updated.ValueType);
		Assert.Equal("ASSORTMENT", ((GuideValueSourceDto)updated.ValueSource).Reference);
		Assert.Equal("", ((GuideValueSourceDto)(await directory.Parameters.GetByIdAsync(unknown.Id))!.ValueSource).Reference);
	}

	[Fact]
	public async Task Synchronization_StoppedWhileRunning_IsCancelled()
	{
		var directory = new DirectoryClient(await fixture.ClientAsync("admin"));
		var calculation = new CalculationDto { Name = "Остановка" };
		await directory.Calculations.CreateAsync(calculation);
		await directory.Parameters.CreateAsync(new ParameterDto { CalculationId = calculation.Id, Name = "Ждёт", Designation = "W", ValueSource = new GuideValueSourceDto() });

		// The library answers no request, so the operation runs until it is stopped.
		var requested = new TaskCompletionSource();
		// requested completes when the first HTTP request reaches the factory, so Stop comes while
		// that request is pending.
		var operation = StartSynchronization(requested);
		await requested.Task.WaitAsync(TimeSpan.FromSeconds(10));
		operation.Stop();

		Assert.Equal(OperationState.Cancelled, await PollAsync(() => Task.FromResult(operation.State), state => state != OperationState.InProgress));
	}

	[Fact]
	public async Task Synchronization_StoppedDuringTheDatabaseQuery_IsCancelled()
	{
		// Another transaction holds the parameters table, so the operation's query waits until it is stopped.
		await using var connection = new NpgsqlConnection(new RepositoryLocation(fixture.Location).Parameters);
		await connection.OpenAsync();
		await using var transaction = await connection.BeginTransactionAsync();
		// The lock lasts as long as the open transaction, which is disposed only when the test
		// ends.
		await new NpgsqlCommand("LOCK TABLE parameters IN ACCESS EXCLUSIVE MODE", connection, transaction).ExecuteNonQueryAsync();

		// This completion source is never awaited; the block on the table, not an HTTP request,
		// marks the point to stop.
		var operation = StartSynchronization(new TaskCompletionSource());
		// Once the operation's query is blocked behind this transaction, pg_locks shows an
		// ungranted lock on parameters. The count is read through the same connection and
		// transaction.
		await PollAsync(async () => await new NpgsqlCommand("SELECT count(*) FROM pg_locks WHERE NOT granted AND relation = 'parameters'::regclass", connection, transaction).ExecuteScalarAsync(),
			count => (long)count! > 0);
		operation.Stop();

		Assert.Equal(OperationState.Cancelled, await PollAsync(() => Task.FromResult(operation.State), state => state != OperationState.InProgress));
	}

	/// <summary>Starts the synchronization on the fixture's database, with a library that answers no request.</summary>
	SynchronizeWithPolynomOperation StartSynchronization(TaskCompletionSource requested)
	{
		var operation = new SynchronizeWithPolynomOperation();
		// The context holds an empty access token and a products kit with one product, identified
		// by Globals.PolynomId, at port 1 on the loopback address. It also holds a repository on
		// the fixture's database.
		operation.Start(new OperationExecutionContext
		{
			AccessToken = "", HttpClientFactory = new SilentHttpClientFactory(requested),
			ProductsKit = new ProductsKit(new ProductsKitDto { Products = [new() { Id = Globals.PolynomId, WebServer = new() { RemoteAddress = "http://127.0.0.1:1" } }] }),
			Repository = Repository.Create(new RepositoryLocation(fixture.Location)),
		});
		return operation;
	}

	/// <summary>
	/// One object is both the factory and the handler. Each client it creates sends through this
	/// handler, and passes false so that disposing a client leaves the handler usable.
	/// </summary>
	private sealed class SilentHttpClientFactory(TaskCompletionSource requested) : HttpMessageHandler, IHttpClientFactory
	{
		public HttpClient CreateClient(string name) => new(this, false);

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			// TrySetResult lets later requests pass without throwing once the first has signalled.
			requested.TrySetResult();
			// The request never completes on its own; only the cancellation token ends the wait,
			// by throwing.
			await Task.Delay(Timeout.Infinite, cancellationToken);
			return new HttpResponseMessage();
		}
	}

	/// <summary>
	/// A separately started server with an invalid common-server local address comes up, but only
	/// in maintenance mode.
	/// </summary>
	[Fact]
	public async Task Server_WithACommonServerSettingError_StartsInMaintenanceMode() =>
		await fixture.WaitForStateAsync(ServerState.Maintenance, await fixture.StartServerAsync("--commonServer:localAddress=not-a-url"));

	[Fact]
	public async Task GlobalConfiguration_IsSavedAndReadBack()
	{
		var configuration = new GlobalConfigurationApiClient(await fixture.ClientAsync("admin"));
		var config = await configuration.GetAsync();
		// The configuration read first has exactly one storage node, named MDM.
		Assert.Equal("MDM", Assert.Single(config.Polynom).Storage);

		config.DecimalPlaces = 2;
		config.Polynom[0].Locations.MaterialsAndSortaments = "<location/>";
		await configuration.UpdateAsync(config);

		// Reading as the plain user shows that the saved values are the server's, not the writer's
		// session's.
		var read = await new GlobalConfigurationApiClient(await fixture.ClientAsync("user")).GetAsync();
		Assert.Equal(2, read.DecimalPlaces);
		Assert.Equal("<location/>", Assert.Single(read.Polynom).Locations.MaterialsAndSortaments);

		// The common server refuses a node without a name; its validation errors come back as 422.
		config.Polynom[0].Storage = "";
		// ThrowsAnyAsync accepts WebApiClientException or any type derived from it.
		Assert.Equal(422, (await Assert.ThrowsAnyAsync<WebApiClientException>(() => configuration.UpdateAsync(config))).StatusCode);
		// The refused write keeps the saved settings.
		read = await configuration.GetAsync();
		Assert.Equal(2, read.DecimalPlaces);
		Assert.Equal("<location/>", Assert.Single(read.Polynom).Locations.MaterialsAndSortaments);
	}

	[Fact]
	public async Task ServerDatabase_IsChangedOnlyInMaintenanceMode()
	{
		var client = await fixture.ClientAsync("admin");
		// In normal mode, switching to normal and creating a database at the location in use are
		// both answered 400.
		Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("api/administration/server/switch-to-normal-mode", null)).StatusCode);
		Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("api/administration/repository/create", Text(fixture.Location))).StatusCode);
		Assert.Equal(HttpStatusCode.NoContent, (await client.PostAsync("api/administration/repository/create", Text(await fixture.CreateDatabaseAsync(false)))).StatusCode);
		// An empty location reaches the action, which answers it itself.
		Assert.Equal("1", await (await client.PostAsync("api/administration/repository/get-status", Text(""))).Content.ReadAsStringAsync());

		// From here on the server is in maintenance. The finally block switches it back and waits
		// for normal, so the other tests in the collection find it usable.
		Assert.Equal(HttpStatusCode.NoContent, (await client.PostAsync("api/administration/server/switch-to-maintenance-mode", null)).StatusCode);
		try
		{
			// A second switch to maintenance is refused with 400.
			Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("api/administration/server/switch-to-maintenance-mode", null)).StatusCode);
			// In maintenance the database in use can be updated, and its status then reads "0".
			Assert.Equal(HttpStatusCode.NoContent, (await client.PostAsync("api/administration/repository/update", Text(fixture.Location))).StatusCode);
			Assert.Equal("0", await (await client.PostAsync("api/administration/repository/get-status", Text(fixture.Location))).Content.ReadAsStringAsync());
		}
		finally
		{
			await client.PostAsync("api/administration/server/switch-to-normal-mode", null);
			await fixture.WaitForStateAsync(ServerState.Normal);
		}
	}

	[Fact]
	public async Task Backup_RestoredIntoAnotherDatabase_GivesTheSameRows()
	{
		var client = await fixture.ClientAsync("admin");
		await new DirectoryClient(client).Calculations.CreateAsync(new CalculationDto { Name = "В архив" });

		// Starts a repository process, takes the identifier the start returns as text, then polls
		// its description until it leaves InProgress.
		async Task<RepositoryProcessDto> RunAsync(string start, string describe, string location)
		{
			var id = await (await client.PostAsync($"api/administration/repository/{start}", Text(location))).EnsureSuccessStatusCode().Content.ReadAsStringAsync();
			return await PollAsync(async () => (await (await client.PostAsync($"api/administration/repository/{describe}", Text(id))).Content.ReadFromJsonAsync<RepositoryProcessDto>())!,
				item => item.State != OperationState.InProgress);
		}

		var backup = await RunAsync("start-backup", "get-backup-description", fixture.Location);
		try
		{
			Assert.Equal(OperationState.Completed, backup.State);
			Assert.Contains(backup.Archive, await client.PostAsync("api/administration/repository/get-archives", null).Result.Content.ReadFromJsonAsync<List<string>>());

			// The restore goes into a separate, newly made database so that the two can be
			// compared.
			string copy = await fixture.CreateDatabaseAsync();
			Assert.Equal(OperationState.Completed, (await RunAsync($"start-restore?archive={backup.Archive}", "get-restore-description", copy)).State);

			await using var source = Repository.Create(new RepositoryLocation(fixture.Location));
			await using var target = Repository.Create(new RepositoryLocation(copy));
			// Calculation ids are compared sorted, so row order in either database does not
			// matter; parameters are compared only by count.
			Assert.Equal(await source.Calculations.Select(item => item.Id).OrderBy(item => item).ToListAsync(), await target.Calculations.Select(item => item.Id).OrderBy(item => item).ToListAsync());
			Assert.Equal(await source.Parameters.CountAsync(), await target.Parameters.CountAsync());
		}
		finally
		{
			// The archive file is deleted even when an assertion above fails.
			File.Delete(Path.Combine(RepositoryMaintenanceService.ArchivesDirectory, backup.Archive));
		}
	}
}
