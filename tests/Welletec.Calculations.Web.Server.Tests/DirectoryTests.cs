/*
 * Integration tests that drive the running server's directory routes through DirectoryClient, plus
 * a few that build a products-kits manager or a repository directly. Each test signs in through
 * the shared fixture and builds its own calculations, because every class in the "server"
 * collection uses one server and one database. Calculations and parameters are created through the
 * client, which writes the server's new id back into the sent DTO, so later calls can use Id at
 * once. Assertions on listings either filter by a parent the test created or only check that an
 * item is present or absent.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Npgsql;
using Welletec.Calculations.Web.Client;
using Welletec.Calculations.Web.DataModels;
using Welletec.Calculations.Web.Server.Features.Configuration;
using Welletec.Calculations.Web.Server.Repositories;
using Welletec.Calculations.Web.Server.Repositories.Entities;
using Welletec.Common.Web.Client;
using Welletec.Data;
using Xunit;

namespace Welletec.Calculations.Web.Server.Tests;

/// <summary> The directory routes (calculations, parameters, tables, requirements) through the clients of part 004 </summary>
[Collection("server")]
public class DirectoryTests(ServerFixture fixture)
{
	/// <summary>
	/// Each call signs in again through the fixture, so one test can hold clients for different
	/// logins; the default login has the role id that the fixture's data file also gives to
	/// "other".
	/// </summary>
	private async Task<DirectoryClient> DirectoryAsync(string login = "admin") => new(await fixture.ClientAsync(login));

	/// <summary>
	/// Returns the DTO it sent, whose Id the client has filled from the server's reply; with no
	/// parentId the calculation has no parent.
	/// </summary>
	private static async Task<CalculationDto> CreateAsync(DirectoryClient directory, string name, Guid? parentId = null)
	{
		var calculation = new CalculationDto { Name = name, ParentId = parentId };
		await directory.Calculations.CreateAsync(calculation);
		return calculation;
	}

	/// <summary> A root calculation with one child </summary>
	private async Task<(DirectoryClient, CalculationDto, CalculationDto)> TreeAsync(string name)
	{
		var directory = await DirectoryAsync();
		var parent = await CreateAsync(directory, name);
		// The child is created only after the parent returns, so parent.Id is already set when it
		// is used.
		return (directory, parent, await CreateAsync(directory, "Расчёт", parent.Id));
	}

	/// <summary>
	/// The designation doubles as the name, and a missing source becomes a user source, which the
	/// parameter test later reads back by type.
	/// </summary>
	private static ParameterDto Parameter(Guid calculationId, string designation, ValueSourceDto? source = null) =>
		new() { CalculationId = calculationId, Name = designation, Designation = designation, ValueSource = source ?? new UserValueSourceDto() };

	[Fact]
	public async Task Calculations_AreFilteredByRequirementsMovedCopiedAndDeletedWithTheirSubtree()
	{
		var directory = await DirectoryAsync();
		var root = await CreateAsync(directory, "Корень");
		var steel = await CreateAsync(directory, "Сталь", root.Id);
		var wood = await CreateAsync(directory, "Дерево", root.Id);
		var free = await CreateAsync(directory, "Любой", root.Id);
		// Steel and wood get conflicting values of one requirement and free gets none, so the
		// filter below shows both cases: a calculation without the requirement still matches, and
		// one with another value is left out.
		await directory.Requirements.CreateAsync(new RequirementDto { CalculationId = steel.Id, Name = "Материал", Value = "Сталь" });
		await directory.Requirements.CreateAsync(new RequirementDto { CalculationId = wood.Id, Name = "Материал", Value = "Дерево" });
		await directory.Parameters.CreateAsync(Parameter(steel.Id, "L"));

		var filtered = await directory.Calculations.GetMultipleAsync(new() { ParentId = root.Id, Requirements = new() { ["Материал"] = "Сталь" }, WithPath = true });
		// Sorted before comparing because the order of the filtered list isn't asserted.
		Assert.Equal(["Любой", "Сталь"], filtered.Select(item => item.Name).Order());
		// With WithPath each item carries its ancestors, which for a direct child of root is
		// exactly root.
		Assert.All(filtered, item => Assert.Equal(root.Id, Assert.Single(item.Path!).Id));

		steel.Name = "Сталь 3";
		await directory.Calculations.UpdateAsync(steel);
		Assert.Equal("Сталь 3", (await directory.Calculations.GetSingleAsync(new() { Id = steel.Id }))!.Name);

		// After the move free holds steel, so copying free under wood must also copy steel with
		// its parameter and requirement, under a new id.
		await directory.Calculations.MoveAsync(steel.Id, free.Id);
		var copy = await directory.Calculations.CopyAsync(free.Id, wood.Id);
		var copiedChild = Assert.Single(await directory.Calculations.GetMultipleAsync(new() { ParentId = copy.Id }));
		Assert.NotEqual(steel.Id, copiedChild.Id);
		Assert.Single(await directory.Parameters.FindAsync(new() { CalculationId = copiedChild.Id }));
		Assert.Single(await directory.Requirements.FindAsync(new() { CalculationId = copiedChild.Id }));

		var client = await fixture.ClientAsync("user");
		// The exists route takes the bare id as its body and answers 204 for a known calculation,
		// and a plain user may call it.
		Assert.Equal(HttpStatusCode.NoContent, (await client.PostAsync("api/directory/calculations/exists", new StringContent(copiedChild.Id.ToString()))).StatusCode);
		// Deleting root removes its whole subtree, including the copy nested under wood, so exists
		// now answers 404 and the read returns null.
		await directory.Calculations.DeleteAsync(root.Id);
		Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsync("api/directory/calculations/exists", new StringContent(copiedChild.Id.ToString()))).StatusCode);
		Assert.Null(await directory.Calculations.GetSingleAsync(new() { Id = copiedChild.Id }));
		Assert.DoesNotContain(await directory.Calculations.GetMultipleAsync(new()), item => item.Id == root.Id);
	}

	[Fact]
	public async Task Calculations_AreNotMovedUnderThemselvesOrTheirDescendants()
	{
		var (directory, parent, child) = await TreeAsync("Перенос");
		var grandchild = await CreateAsync(directory, "Внук", child.Id);

		// Moving parent under itself, its child or its grandchild would make a cycle, so each
		// target is refused with status 400.
		foreach (var target in new[] { parent, child, grandchild })
			Assert.Equal(400, (await Assert.ThrowsAnyAsync<WebApiClientException>(() => directory.Calculations.MoveAsync(parent.Id, target.Id))).StatusCode);

		// The grandchild's path, root first, is unchanged, so the refused moves left the tree as
		// it was.
		Assert.Equal([parent.Id, child.Id], (await directory.Calculations.GetSingleAsync(new() { Id = grandchild.Id, WithPath = true }))!.Path!.Select(item => item.Id));
		// Moving the grandchild under parent is allowed because parent is not its descendant, and
		// the call returns the moved calculation.
		Assert.Equal(grandchild.Id, (await directory.Calculations.MoveAsync(grandchild.Id, parent.Id)).Id);
	}

	[Fact]
	public async Task Parameters_AreFoundWithInheritedOnesSwappedAndReadById()
	{
		var (directory, parent, child) = await TreeAsync("Родитель");
		var inherited = Parameter(parent.Id, "H");
		var first = Parameter(child.Id, "A");
		var second = Parameter(child.Id, "B");
		// B gets step 1 and A keeps step 0, as the swap result below confirms, so A is listed
		// first.
		second.OrderStep = 1;
		foreach (var parameter in new[] { inherited, first, second })
			await directory.Parameters.CreateAsync(parameter);

		// Without WithInherited only the child's own parameters come back, in OrderStep order.
		Assert.Equal(["A", "B"], (await directory.Parameters.FindAsync(new() { CalculationId = child.Id })).Select(item => item.Designation));
		var all = await directory.Parameters.FindAsync(new() { CalculationId = child.Id, WithInherited = true, WithPaths = true });
		// Inherited parameters come first; each path ends at the parameter's own calculation,
		// giving one entry for H on the root and two for A and B on the child.
		Assert.Equal(["H", "A", "B"], all.Select(item => item.Designation));
		Assert.Equal([1, 2, 2], all.Select(item => item.Path!.Count));

		// The swap returns the new order steps of the first and second parameter, so A moves from
		// 0 to 1 and B from 1 to 0.
		Assert.Equal([1, 0], await directory.Parameters.SwapAsync(first.Id, second.Id));
		Assert.Equal(["B", "A"], (await directory.Parameters.FindAsync(new() { CalculationId = child.Id })).Select(item => item.Designation));

		var read = await directory.Parameters.GetByIdAsync(second.Id);
		Assert.Equal(0, read!.OrderStep);
		Assert.IsType<UserValueSourceDto>(read.ValueSource);
		// An unknown id gives null, not an exception.
		Assert.Null(await directory.Parameters.GetByIdAsync(Guid.NewGuid()));
	}

	[Fact]
	public async Task Tables_AreFoundThroughTableSourcedParameters()
	{
		var (directory, parent, child) = await TreeAsync("Таблицы");
		var used = new TableDto { Name = "Используемая", Content = "{}" };
		var unused = new TableDto { Name = "Свободная", Content = "{}" };
		await directory.Tables.CreateAsync(used);
		await directory.Tables.CreateAsync(unused);
		// Only the parent's parameter refers to the used table; the unused one has no parameter at
		// all.
		var parameter = Parameter(parent.Id, "T", new TableValueSourceDto { TableId = used.Id });
		await directory.Parameters.CreateAsync(parameter);

		// The child has no table-sourced parameter of its own, so it finds the table only when
		// inherited parameters count.
		Assert.Empty(await directory.Tables.FindAsync(new() { CalculationId = child.Id }));
		Assert.Equal(used.Id, Assert.Single(await directory.Tables.FindAsync(new() { CalculationId = child.Id, WithInherited = true })).Id);
		Assert.Equal(parameter.Id, Assert.Single(await directory.Parameters.FindAsync(new() { UsingTableId = used.Id })).Id);
		Assert.Empty(await directory.Parameters.FindAsync(new() { UsingTableId = unused.Id }));
		// GetAll lists tables whether or not any parameter uses them.
		Assert.Contains(await directory.Tables.GetAllAsync(new()), item => item.Id == unused.Id);
	}

	[Fact]
	public async Task Requirements_AreCreatedFoundUpdatedAndDeleted()
	{
		var (directory, parent, child) = await TreeAsync("Требования");
		var own = new RequirementDto { CalculationId = child.Id, Name = "Материал", Value = "Сталь" };
		await directory.Requirements.CreateAsync(own);
		// A requirement may be created without a Value.
		await directory.Requirements.CreateAsync(new RequirementDto { CalculationId = parent.Id, Name = "Покрытие" });

		Assert.Single(await directory.Requirements.FindAsync(new() { CalculationId = child.Id }));
		// Inherited requirements are listed before the child's own.
		Assert.Equal(["Покрытие", "Материал"], (await directory.Requirements.FindAsync(new() { CalculationId = child.Id, WithInherited = true })).Select(item => item.Name));

		own.Value = "Чугун";
		await directory.Requirements.UpdateAsync(own);
		Assert.Equal("Чугун", (await directory.Requirements.GetByIdAsync(own.Id))!.Value);

		await directory.Requirements.DeleteAsync(own.Id);
		Assert.Null(await directory.Requirements.GetByIdAsync(own.Id));
	}

	[Fact]
	public async Task ProductsKits_AreLoadedAgainAfterAFailedLoad()
	{
		// The first address has no common server behind it, so the first update loads no kits.
		var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> { ["CommonServer:RemoteAddress"] = "http://127.0.0.1:1" }).Build();
		var httpClientFactory = new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>();
		var manager = new ProductsKitsManager(configuration, httpClientFactory, NullLogger<ProductsKitsManager>.Instance);

		// The timestamp equals productsKitsTimestamp in the fixture's data file; the second call
		// with the same value still loads, so a failed load leaves the manager ready to try again.
		await manager.UpdateAsync(DateTimeOffset.FromUnixTimeMilliseconds(1000));
		Assert.Empty(manager.GetProductsKits());

		// Setting the key on the built configuration changes the in-memory value, and the manager
		// reads the address on each update.
		configuration["CommonServer:RemoteAddress"] = fixture.CommonServer;
		await manager.UpdateAsync(DateTimeOffset.FromUnixTimeMilliseconds(1000));
		Assert.NotEmpty(manager.GetProductsKits());
	}

	[Fact]
	public async Task Requests_AreCheckedForTokenProductsKitRoleAndModel()
	{
		var body = new CalculationsRequestDto();
		// No token gives 401; "other" has the admin role but its kit names another server, so it
		// gets 403; a plain user may read.
		Assert.Equal(HttpStatusCode.Unauthorized, (await (await fixture.ClientAsync(null)).PostAsJsonAsync("api/directory/calculations/get-multiple", body)).StatusCode);
		Assert.Equal(HttpStatusCode.Forbidden, (await (await fixture.ClientAsync("other")).PostAsJsonAsync("api/directory/calculations/get-multiple", body)).StatusCode);
		Assert.Equal(HttpStatusCode.OK, (await (await fixture.ClientAsync("user")).PostAsJsonAsync("api/directory/calculations/get-multiple", body)).StatusCode);

		// Creating needs the admin role, so the plain user's request is refused with 403.
		var error = await Assert.ThrowsAnyAsync<WebApiClientException>(async () => await (await DirectoryAsync("user")).Calculations.CreateAsync(new CalculationDto { Name = "Нет прав" }));
		Assert.Equal(403, error.StatusCode);
		// A whitespace-only name fails validation with 422, and the errors are keyed by the
		// property name.
		error = await Assert.ThrowsAnyAsync<WebApiClientException>(async () => await (await DirectoryAsync()).Calculations.CreateAsync(new CalculationDto { Name = " " }));
		Assert.Equal(422, error.StatusCode);
		Assert.Contains("Name", error.ValidationErrors!.Keys);
	}

	[Fact]
	public async Task Repository_OfAnOlderVersionIsReportedAndUpdated()
	{
		string location = await fixture.CreateDatabaseAsync();
		// Parameters is the PostgreSQL connection string behind the location, used here to alter
		// the database directly.
		var connectionString = new RepositoryLocation(location).Parameters;
		await using (var connection = new NpgsqlConnection(connectionString))
		{
			await connection.OpenAsync();
			// Rolls the stored version back to 4.0 and adds a parameter stored in the older
			// formula form with type 4, which the update must convert.
			await new NpgsqlCommand("""
				UPDATE metadata SET value = '4.0' WHERE name = 'Version';
				INSERT INTO calculations (id, name, isfinal) VALUES ('11111111-1111-1111-1111-111111111111', 'c', false);
				INSERT INTO parameters (id, calculationid, name, designation, valuetype, valuesourcetype, valuesource, isvisible, orderstep)
				VALUES ('22222222-2222-2222-2222-222222222222', '11111111-1111-1111-1111-111111111111', 'p', 'p', 0, 4, '{"formula":"a+b","type":4}', true, 0);
				""", connection).ExecuteNonQueryAsync();
		}

		var repository = new RepositoryLocation(location);
		Assert.Equal(RepositoryStatus.RequiresUpdate, await RepositoriesManager.GetRepositoryStatusAsync(repository, default));
		// The update is run through a manager built for this one location.
		await RepositoryManagerFactory.Create(repository).UpdateAsync(default);

		Assert.Equal(RepositoryStatus.Actual, await RepositoriesManager.GetRepositoryStatusAsync(repository, default));
		await using (var context = Repository.Create(repository))
			Assert.Equal("a+b", Assert.IsType<ExpressionValueSourceDto>(Assert.Single(context.Parameters).ToDto().ValueSource).Expression);
		// A location whose database was never created reports NotExists.
		Assert.Equal(RepositoryStatus.NotExists, await RepositoriesManager.GetRepositoryStatusAsync(new RepositoryLocation(await fixture.CreateDatabaseAsync(false)), default));
	}
}
