/*
 * Registration helpers applied to the service collection at startup. AddSwagger sets up the
 * OpenAPI document with an HTTP bearer scheme required on all operations and pulls in XML docs of
 * three assemblies when present; AddConfiguration registers the configuration, a
 * ConfigurationValidator and a per-scope ServerConfig bound from it; AddProfilesClient builds a
 * per-scope ProfilesClient aimed at the common server that forwards the caller's bearer token.
 * AddProfilesClient resolves ServerConfig, IHttpContextAccessor and IHttpClientFactory, so those
 * must be registered as well.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Welletec.Common.Web.Swagger;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.OpenApi.Models;

namespace Welletec.Calculations.Web.Server;

internal static class ServiceCollectionExtensions
{
	public static IServiceCollection AddSwagger(this IServiceCollection services)
	{
		const string idBearerAuthentication = "Bearer";

		// The Reference lets the requirement below point at this definition by id; Type Http with
		// Scheme Bearer makes Swagger UI add the Bearer prefix itself, hence the hint to enter
		// only the token.
		var jwtScheme = new OpenApiSecurityScheme
		{
			BearerFormat = "JWT",
			Name = "JWT Authentication",
			In = ParameterLocation.Header,
			Type = SecuritySchemeType.Http,
			Scheme = "Bearer",
			Description = "Put **_ONLY_** your JWT Bearer token on textbox below!",
			Reference = new OpenApiReference
			{
				Id = idBearerAuthentication,
				Type = ReferenceType.SecurityScheme,
			},
		};

		services.AddSwaggerGen(c =>
		{
			c.SwaggerDoc("v1", new OpenApiInfo { Title = "Welletec.Calculations.Web", Version = "v1" });
			c.UseSwaggerExclude();
			c.UseSwaggerTags(SwaggerTags.All);

			// Keying the definition by Reference.Id keeps it and the security requirement tied to
			// the same scheme.
			c.AddSecurityDefinition(jwtScheme.Reference.Id, jwtScheme);
			// The empty scope list applies the bearer requirement to every operation.
			c.AddSecurityRequirement(new OpenApiSecurityRequirement
			{
				{ jwtScheme, new List<string>() },
			});

			// These run when the options are built, so an assembly not yet loaded at that moment
			// contributes no documentation.
			AddAssemblyDocumentation(c, "Welletec.AspNetCore");
			AddAssemblyDocumentation(c, "Welletec.Common.Web");
			AddAssemblyDocumentation(c, "Welletec.Calculations.Web.Server");
		});

		return services;
	}

	public static IServiceCollection AddConfiguration(this IServiceCollection services, IConfiguration configuration)
	{
		services.AddSingleton(configuration);

		services.AddSingleton<Configuration.ConfigurationValidator>();
		// Scoped registration rebinds ServerConfig from the configuration in every scope, such as
		// each request; when binding yields null a default-constructed ServerConfig is used.
		services.AddScoped(provider =>
		{
			return provider.GetRequiredService<IConfiguration>().Get<Configuration.ServerConfig>() ?? new Configuration.ServerConfig();
		});

		return services;
	}

	public static IServiceCollection AddProfilesClient(this IServiceCollection services)
	{
		services.AddScoped(provider =>
		{
			string remoteAddress = provider.GetRequiredService<Configuration.ServerConfig>().CommonServer.RemoteAddress;

			// The incoming Authorization header loses its Bearer prefix and is re-sent as a bearer
			// token; with no current HttpContext the token is null.
			string? authorization = provider.GetRequiredService<IHttpContextAccessor>().HttpContext?.Request.Headers.Authorization.ToString().Replace("Bearer ", string.Empty);

			var clientHttp = provider.GetRequiredService<IHttpClientFactory>().CreateClient();

			// An empty or malformed remote address makes the Uri constructor throw when the client
			// is resolved.
			clientHttp.BaseAddress = new Uri(remoteAddress);
			clientHttp.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authorization);

			return new Welletec.Common.Web.Client.ProfilesClient(clientHttp);
		});

		return services;
	}

	private static void AddAssemblyDocumentation(Swashbuckle.AspNetCore.SwaggerGen.SwaggerGenOptions options, string name)
	{
		var assemblies = AppDomain.CurrentDomain.GetAssemblies();
		// Only assemblies already loaded are searched, matched by exact simple name.
		var assembly = Array.Find(assemblies, item => item.GetName().Name == name);

		// A missing assembly, an empty location or a missing XML file each skip the documentation
		// without error.
		if (assembly == null)
			return;

		string? directory = Path.GetDirectoryName(assembly.Location);

		if (string.IsNullOrEmpty(directory))
			return;

		string path = Path.Combine(directory, $"{name}.xml");

		if (!File.Exists(path))
			return;

		// includeControllerXmlComments false keeps controller summaries out of the Swagger tag
		// descriptions.
		options.IncludeXmlComments(path, includeControllerXmlComments: false);
	}
}
