// Stand-in for the Polynom (ПОЛИНОМ:MDM) reference-data server, which can't be had here. From its JSON data file it serves the units
// of measure of a storage, the reference books with their classification locations, and property definitions by name. Bearer
// tokens are accepted and not checked.
// Start: dotnet run --project stubs/PolynomServer -- --urls http://127.0.0.1:5200 (reads data.json of the content root, here
// stubs/PolynomServer); another data file is given first or as --data FILE (a relative path is taken from the content root).
using System.Text.Json;

namespace PolynomServer;

public static class Program
{
    public static Task Main(string[] args) => CreateApp(args).RunAsync();

    /// <summary>
    /// Builds the stand-in; args: the data file first (or --data FILE), then the usual host arguments (--urls …).
    /// A caller may start it with --urls http://127.0.0.1:0 and read the bound address from <c>app.Urls</c> after StartAsync.
    /// </summary>
    public static WebApplication CreateApp(string[] args)
    {
        var dataPath = args.Length > 0 && !args[0].StartsWith('-') ? args[0] : null;
        var builder = WebApplication.CreateBuilder(dataPath is null ? args : args[1..]);
        dataPath = Path.GetFullPath(dataPath ?? builder.Configuration["data"] ?? "data.json", builder.Environment.ContentRootPath);
        var data = JsonSerializer.Deserialize<PolynomData>(File.ReadAllText(dataPath), JsonSerializerOptions.Web)!;
        var app = builder.Build();

        app.MapPost("/api/v1/measure/get-all", (StorageRequest request) =>
            data.Measures.TryGetValue(request.StorageName, out var units) ? Results.Ok(units) : Results.NotFound());
        app.MapPost("/api/v1/reference/get-all", () =>
            Results.Ok(data.ReferenceBooks.Select(item => new { item.Name, item.ObjectId, item.TypeId })));
        app.MapPost("/api/v1/classification-object/get-location", (ObjectRequest request) =>
            data.ReferenceBooks.FirstOrDefault(item => item.ObjectId == request.ObjectId && item.TypeId == request.TypeId) is { } book
                ? Results.Text(book.Location)
                : Results.NotFound());
        app.MapPost("/api/v1/reference/get-by-location", async (HttpRequest request) =>
        {
            var location = (await new StreamReader(request.Body).ReadToEndAsync()).Trim();
            return data.ReferenceBooks.FirstOrDefault(item => item.Location == location) is { } book
                ? Results.Ok(new { book.Name, book.ObjectId, book.TypeId })
                : Results.NotFound();
        });
        app.MapPost("/api/v1/property-definition/get-by-name", (NameRequest request) =>
            data.PropertyDefinitions.FirstOrDefault(item => string.Equals(item.Name, request.Name, StringComparison.OrdinalIgnoreCase)) is { } definition
                ? Results.Ok(new { definition.Code, definition.Type })
                : Results.NotFound());
        return app;
    }

    private sealed record StorageRequest(string StorageName);

    private sealed record ObjectRequest(int ObjectId, int TypeId);

    private sealed record NameRequest(string Name);

    /// <param name="Measures">Units JSON of each storage by its name: {natures: [{id, name, basicUnitId, units: [{id, designation, name, factor, offset}]}]}.</param>
    private sealed record PolynomData(Dictionary<string, JsonElement> Measures, List<ReferenceBook> ReferenceBooks, List<PropertyDefinition> PropertyDefinitions);

    private sealed record ReferenceBook(string Name, int ObjectId, int TypeId, string Location);

    private sealed record PropertyDefinition(string Name, string Code, string Type);
}
