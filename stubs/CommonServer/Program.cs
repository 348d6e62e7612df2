// Stand-in for the common server, the sign-in service of this product family, which can't be had here. It signs in the users of
// its JSON data file and issues their RS256 tokens (roles, products kit claims pkid/pkts), publishes the OpenID metadata and signing
// key for JwtBearer, exchanges a user's token for a server token, and serves the products-kits snapshot, product components and an
// in-memory profiles tree. The data file is read again on each request, so it may be edited while the stand-in runs.
// Start: dotnet run --project stubs/CommonServer -- --urls http://127.0.0.1:5100 (reads data.json of the content root, here
// stubs/CommonServer); another data file is given first or as --data FILE (a relative path is taken from the content root).
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Welletec.Common.Web.DataModels;

namespace CommonServer;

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
        var key = new RsaSecurityKey(RSA.Create(2048)) { KeyId = Guid.NewGuid().ToString("N") };

        builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
        {
            options.MapInboundClaims = false;
            options.TokenValidationParameters = new TokenValidationParameters { IssuerSigningKey = key, ValidateIssuer = false, ValidateAudience = false };
        });
        builder.Services.AddAuthorization();
        var app = builder.Build();
        app.UseAuthentication();
        app.UseAuthorization();

        CommonServerData Load() => JsonSerializer.Deserialize<CommonServerData>(File.ReadAllText(dataPath), JsonSerializerOptions.Web)!;
        Load();

        string CreateToken(CommonServerData data, UserData user, params Claim[] extraClaims)
        {
            List<Claim> claims = [new("sub", user.Id.ToString()), new("nameidentifier", user.Id.ToString()), new("name", user.Login),
                new("pkts", data.ProductsKitsTimestamp.ToString()), .. user.Roles.Select(role => new Claim("role", role.Id.ToString("N"))), .. extraClaims];
            if (user.ProductsKitId is { } kitId)
                claims.Add(new Claim("pkid", kitId.ToString()));
            return new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
            {
                Issuer = data.Issuer,
                Subject = new ClaimsIdentity(claims),
                Expires = DateTime.UtcNow.AddHours(12),
                SigningCredentials = new SigningCredentials(key, SecurityAlgorithms.RsaSha256)
            });
        }

        app.MapGet("/.well-known/openid-configuration", (HttpRequest request) =>
            Results.Json(new Dictionary<string, string> { ["issuer"] = Load().Issuer, ["jwks_uri"] = $"{request.Scheme}://{request.Host}/.well-known/jwks" }));
        app.MapGet("/.well-known/jwks", () =>
        {
            var parameters = key.Rsa.ExportParameters(false);
            return Results.Json(new { keys = new[] { new { kty = "RSA", use = "sig", alg = "RS256", kid = key.KeyId,
                n = Base64UrlEncoder.Encode(parameters.Modulus), e = Base64UrlEncoder.Encode(parameters.Exponent) } } });
        });

        app.MapPost("/api/authentication/sign-in", (SignInRequest request) =>
        {
            var data = Load();
            var user = data.Users.FirstOrDefault(item => item.Login == request.Login && item.Password == request.Password);
            if (user is null)
                return Results.Unauthorized();
            return Results.Ok(new
            {
                accessToken = CreateToken(data, user),
                user = new { user.Id, user.Login, user.Name, user.Roles },
                productsKit = data.ProductsKits.FirstOrDefault(item => item.Id == user.ProductsKitId)
            });
        });
        app.MapPost("/api/authentication/get-server-token", (ServerTokenRequest request, ClaimsPrincipal principal) =>
        {
            var data = Load();
            var user = data.Users.FirstOrDefault(item => item.Id.ToString() == principal.FindFirstValue("sub"));
            return user is null ? Results.Unauthorized() : Results.Ok(new { accessToken = CreateToken(data, user, new Claim("sid", request.ServerId)) });
        }).RequireAuthorization();

        app.MapPost("/api/products-kits/get-snapshot", () =>
        {
            var data = Load();
            return Results.Ok(new ProductsKitsSnapshotDto { Timestamp = data.ProductsKitsTimestamp.ToString(), ProductsKits = data.ProductsKits });
        });
        app.MapPost("/api/products/{productId:guid}/get-components", (Guid productId) => Results.Ok(new
        {
            databases = Load().ProductsKits.SelectMany(kit => kit.Products ?? [])
                .Where(product => product.Id == productId && product.Database is not null)
                .Select(product => product.Database!.Configuration).Distinct()
                .Select(configuration => new ProductDatabaseDto { Configuration = configuration })
        })).RequireAuthorization();

        Profiles.Map(app.MapGroup("/api/profiles").RequireAuthorization());
        return app;
    }

    private sealed record SignInRequest(string Login, string Password);

    private sealed record ServerTokenRequest(string ServerId);

    private sealed record CommonServerData(string Issuer, long ProductsKitsTimestamp, List<UserData> Users, List<ProductsKitDto> ProductsKits);

    private sealed record UserData(Guid Id, string Login, string Password, string Name, List<RoleData> Roles, Guid? ProductsKitId);

    private sealed record RoleData(Guid Id, string Name);
}
