/*
 * Unit tests for the calculations web clients that run with no real server. A fake
 * HttpMessageHandler passes each request's route and body to a lambda that picks the reply, and it
 * records the routes. The tests check the exact JSON the clients post and how replies are mapped:
 * 404 to null, a returned id written back into the DTO, and error replies turned into exceptions
 * carrying the server's message and validation errors. One test covers the maintenance client's
 * list, start and poll routes.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using Welletec.Calculations.Web.Client;
using Welletec.Calculations.Web.DataModels;
using Welletec.Common.Web;
using Welletec.Common.Web.Client;

namespace Welletec.Calculations.Web.Tests;

public class ClientsTests
{
	/// <summary>Answers each POST through <paramref name="answer"/> (route, JSON body) and keeps what was asked.</summary>
	private sealed class Server( Func<string, string, (HttpStatusCode Status, string? Json)> answer ) : HttpMessageHandler
	{
		/// <summary>
		/// Absolute paths of the requests in the order they arrived.
		/// </summary>
		public List<string> Routes { get; } = [];

		protected override async Task<HttpResponseMessage> SendAsync( HttpRequestMessage request, CancellationToken cancellationToken )
		{
			// Every client call is expected to be a POST; any other method fails the test inside
			// the handler.
			Assert.Equal( HttpMethod.Post, request.Method );
			// A request without content reaches answer as an empty string.
			var body = request.Content is null ? string.Empty : await request.Content.ReadAsStringAsync( cancellationToken );
			this.Routes.Add( request.RequestUri!.AbsolutePath );
			var (status, json) = answer( request.RequestUri.AbsolutePath, body );
			// A null Json gives a response with no content, as a 204 reply has.
			return new HttpResponseMessage( status ) { Content = json is null ? null : new StringContent( json, Encoding.UTF8, "application/json" ) };
		}

		/// <summary>
		/// The trailing slash on the base address makes the clients' relative routes resolve to
		/// paths under /api/... rather than replacing the last segment.
		/// </summary>
		public HttpClient Client() => new( this ) { BaseAddress = new Uri( "http://calculations.test/" ) };
	}

	/// <summary>
	/// One random id shared by the tests and embedded in the expected bodies.
	/// </summary>
	private static readonly Guid _Id = Guid.NewGuid();

	[Fact]
	public async Task GetSingle_PostsTheRequest_AndMapsNotFoundToNull()
	{
		var found = true;
		var server = new Server( ( route, body ) =>
		{
			Assert.Equal( "/api/directory/calculations/get-single", route );
			// The body must match exactly: camelCase names, this property order and no other
			// fields.
			Assert.Equal( $"{{\"id\":\"{_Id}\",\"withPath\":true}}", body );
			return found
				? (HttpStatusCode.OK, JsonSerializer.Serialize( new CalculationDto { Id = _Id, Name = "Балка", IsFinal = true } ))
				: (HttpStatusCode.NotFound, "{\"title\":\"Not Found\",\"status\":404}");
		} );
		var client = new DirectoryClient( server.Client() );

		var calculation = await client.Calculations.GetSingleAsync( new CalculationRequestDto { Id = _Id, WithPath = true } );
		Assert.Equal( ("Балка", true), (calculation!.Name, calculation.IsFinal) );

		// The lambda reads the captured flag, so the same handler now answers 404, which
		// GetSingleAsync maps to null instead of throwing.
		found = false;
		Assert.Null( await client.Calculations.GetSingleAsync( new CalculationRequestDto { Id = _Id, WithPath = true } ) );
	}

	[Fact]
	public async Task Create_WritesTheReturnedIdIntoTheParameter()
	{
		var server = new Server( ( route, body ) =>
		{
			Assert.Equal( "/api/directory/parameters/create", route );
			Assert.Equal( "L", JsonDocument.Parse( body ).RootElement.GetProperty( "designation" ).GetString() );
			// The reply is a bare JSON string holding the new id, which CreateAsync writes into
			// the parameter.
			return (HttpStatusCode.OK, $"\"{_Id}\"");
		} );
		var parameter = new ParameterDto { Designation = "L", ValueSource = new TableValueSourceDto() };

		await new DirectoryClient( server.Client() ).Parameters.CreateAsync( parameter );

		Assert.Equal( _Id, parameter.Id );
	}

	[Fact]
	public async Task ErrorStatus_ThrowsWithTheServersMessageAndValidationErrors()
	{
		var status = HttpStatusCode.UnprocessableEntity;
		var server = new Server( ( route, _ ) =>
		{
			Assert.Equal( "/api/directory/tables/update", route );
			// One route with two replies, chosen by the captured status: a 422 problem with field
			// errors, or a 500 problem with a detail.
			return status == HttpStatusCode.UnprocessableEntity
				? (status, "{\"title\":\"Данные неверны\",\"status\":422,\"errors\":{\"name\":[\"Значение обязательно.\"]}}")
				: (status, "{\"title\":\"Ошибка\",\"detail\":\"Нет связи с базой\",\"status\":500}");
		} );
		var tables = new DirectoryClient( server.Client() ).Tables;

		var invalid = await Assert.ThrowsAsync<ValidationException>( () => tables.UpdateAsync( new TableDto() ) );
		// For 422 the message is the problem's title, and Errors and ValidationErrors both expose
		// the field errors.
		Assert.Equal( (422, "Данные неверны"), (invalid.StatusCode, invalid.Message) );
		Assert.Equal( ["Значение обязательно."], invalid.Errors!["name"] );
		Assert.Equal( ["Значение обязательно."], invalid.ValidationErrors!["name"] );

		status = HttpStatusCode.InternalServerError;
		var failed = await Assert.ThrowsAsync<WebApiClientException>( () => tables.UpdateAsync( new TableDto() ) );
		Assert.IsNotType<ValidationException>( failed );
		// For a 500 reply the message is taken from detail rather than title, and there are no
		// validation errors.
		Assert.Equal( (500, "Нет связи с базой"), (failed.StatusCode, failed.Message) );
		Assert.Null( failed.ValidationErrors );
	}

	[Fact]
	public async Task Maintenance_ListsStartsAndPollsOperations()
	{
		var operation = new OperationDto { Id = _Id, Name = "Синхронизация", Group = new OperationGroupDto(), Steps = [] };
		var server = new Server( ( route, body ) => route switch
		{
			"/api/directory/maintenance/operations/get-all" => (HttpStatusCode.OK, JsonSerializer.Serialize( new[] { operation } )),
			"/api/directory/maintenance/operations/start" when body == $"{{\"id\":\"{_Id}\"}}" => (HttpStatusCode.NoContent, null),
			"/api/directory/maintenance/operations/get-single" when body == $"{{\"id\":\"{_Id}\"}}" => (HttpStatusCode.OK, JsonSerializer.Serialize( operation with { State = Data.Manipulation.OperationState.InProgress } )),
			_ => (HttpStatusCode.NotFound, null)
		} );
		var client = new MaintenanceClient( server.Client() );

		Assert.Equal( _Id, Assert.Single( await client.GetAllOperationsAsync() ).Id );
		await client.StartOperationAsync( _Id );
		Assert.Equal( Data.Manipulation.OperationState.InProgress, (await client.GetOperationByIdAsync( _Id ))!.State );
		// For an unknown id the handler answers 404: get-single maps it to null, while start
		// throws WebApiClientException.
		Assert.Null( await client.GetOperationByIdAsync( Guid.NewGuid() ) );
		await Assert.ThrowsAsync<WebApiClientException>( () => client.StartOperationAsync( Guid.NewGuid() ) );
	}
}
