// Stand-in for the common server's profiles storage: one in-memory tree of named nodes with parameters per product, lost on exit.
using System.Text.Json;
using Welletec.Common.Web.DataModels;

namespace CommonServer;

internal static class Profiles
{
    public static void Map(RouteGroupBuilder group)
    {
        var roots = new Dictionary<Guid, ProfileTreeNodeDto>();

        // Returns the node at the request's path (the product's root for an empty path), creating missing nodes when asked.
        ProfileTreeNodeDto? Find(Guid productId, IEnumerable<string> path, bool create)
        {
            if (!roots.TryGetValue(productId, out var node))
                roots[productId] = node = new ProfileTreeNodeDto();
            foreach (var name in path)
            {
                var child = node.Nodes.Find(item => item.Name == name);
                if (child is null && create)
                    node.Nodes.Add(child = new ProfileTreeNodeDto { Name = name });
                if (child is null)
                    return null;
                node = child;
            }
            return node;
        }

        IResult Locked(Func<IResult> action)
        {
            lock (roots)
                return action();
        }

        bool HasUnnamed(IEnumerable<ProfileTreeNodeDto> nodes) => nodes.Any(item => string.IsNullOrWhiteSpace(item.Name) || HasUnnamed(item.Nodes));

        group.MapPost("/get-tree", (ProfilesRequestDto request) => Locked(() =>
            Find(request.ProductId, request.Path, false) is { } node ? Results.Ok(JsonSerializer.SerializeToElement(node, JsonSerializerOptions.Web)) : Results.NotFound()));
        group.MapPost("/ensure-node", (ProfilesRequestDto request) => Locked(() =>
        {
            Find(request.ProductId, request.Path, true);
            return Results.NoContent();
        }));
        group.MapPost("/exists-node", (ProfilesRequestDto request) => Locked(() => Results.Ok(Find(request.ProductId, request.Path, false) is not null)));
        group.MapPost("/delete-node", (ProfilesRequestDto request) => Locked(() =>
        {
            var parent = request.Path.Count > 0 ? Find(request.ProductId, request.Path[..^1], false) : null;
            return parent is not null && parent.Nodes.RemoveAll(item => item.Name == request.Path[^1]) > 0 ? Results.NoContent() : Results.NotFound();
        }));
        group.MapPost("/update-tree", (ProfilesTreeNodeRequestDto request) => Locked(() =>
        {
            if (HasUnnamed(request.Nodes))
                return Results.ValidationProblem(new Dictionary<string, string[]> { ["nodes"] = ["Имя узла не задано."] }, statusCode: StatusCodes.Status422UnprocessableEntity);
            if (Find(request.ProductId, request.Path, false) is not { } node)
                return Results.NotFound();
            foreach (var item in request.Nodes)
            {
                node.Nodes.RemoveAll(existing => existing.Name == item.Name);
                node.Nodes.Add(item);
            }
            return Results.NoContent();
        }));
    }
}
