using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.EntityFrameworkCore;
using Serilog;
using Welletec.Calculations.Web.Server.Configuration;
using Welletec.Calculations.Web.Server.Extensions;
using Welletec.Calculations.Web.Server.Features.Administration;
using Welletec.Calculations.Web.Server.Features.Configuration;
using Welletec.Calculations.Web.Server.Features.Directory;
using Welletec.Calculations.Web.Server.Features.ReferenceData;
using Welletec.Calculations.Web.Server.Middleware;
using Welletec.Calculations.Web.Server.Repositories;

namespace Welletec.Calculations.Web.Server;

/// <summary>
/// Запуск веб-сервера справочника расчётов.
/// </summary>
public class Program
{
	/// <summary> Имя файла настроек сервера (в каталоге данных продукта) </summary>
	public const string ConfigFileName = "Welletec.Calculations.Web.Server.config";

	public static async Task Main(string[] args)
	{
		AssemblyResolver.Activate();

		await CreateApp(args).RunAsync();
	}

	/// <summary>
	/// Builds the server: the settings file, then environment variables and command-line arguments over it
	/// (for example --urls http://127.0.0.1:5000 --repository:location=postgresql://...).
	/// </summary>
	public static WebApplication CreateApp(string[] args)
	{
		var builder = WebApplication.CreateBuilder(new WebApplicationOptions
		{
			Args = args,
			ApplicationName = typeof(Program).Assembly.GetName().Name,
			ContentRootPath = AppContext.BaseDirectory,
		});
		builder.Configuration.AddJsonFile(PrepareConfigFile(), optional: true, reloadOnChange: true).AddEnvironmentVariables().AddCommandLine(args);
		builder.Host.UseSerilog((context, logger) => logger.ReadFrom.Configuration(context.Configuration));

		var services = builder.Services;
		services.AddHttpClient();
		services.AddHttpContextAccessor();
		services.AddConfiguration(builder.Configuration);
		services.AddProfilesClient();

		// ServerManager starts the products kits and the units directory itself.
		services.AddSingleton<ServerManager>();
		services.AddHostedService(provider => provider.GetRequiredService<ServerManager>());
		services.AddSingleton<ProductsKitsManager>();
		services.AddSingleton<UnitsDirectoryManager>();
		services.AddSingleton<OperationsManager>();
		services.AddScoped<OperationExecutionContextFactory>();
		services.AddSingleton<RepositoryMaintenanceService>();

		services.AddScoped<IDbContextFactory<Repository>, RepositoryFactory>();
		services.AddScoped(provider => provider.GetRequiredService<IDbContextFactory<Repository>>().CreateDbContext());
		services.AddScoped<DataIntegrityValidator>();
		services.AddSingleton<DataModelValidator>();

		services.AddControllers(options => options.AddServerBinding())
			.ConfigureApplicationPartManager(manager => manager.FeatureProviders.Add(new InternalControllerFeatureProvider()));
		services.AddProblemDetails();
		services.AddExceptionHandler<AccessDeniedExceptionHandler>();

		services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
		{
			// Tokens are issued by the common server; its keys are read from its metadata.
			options.Authority = (builder.Configuration.Get<ServerConfig>() ?? new ServerConfig()).CommonServer.RemoteAddress;
			options.RequireHttpsMetadata = false;
			options.TokenValidationParameters.ValidateAudience = false;
			options.Events = new JwtTokenEvents();
		});
		services.AddAuthorization();
		services.AddSwagger();

		var app = builder.Build();
		app.UseExceptionHandler();
		app.UseSwagger();
		app.UseSwaggerUI();
		app.UseAuthentication();
		app.UseAuthorization();
		app.MapControllers();

		return app;
	}

	/// <summary>
	/// The settings file lives in the product data directory; when absent, the sample beside the executable is copied there.
	/// </summary>
	private static string PrepareConfigFile()
	{
		var config = new FileInfo(Path.Combine(Globals.ProductDataDirectory.FullName, ConfigFileName));

		if (!config.Exists)
		{
			Directory.CreateDirectory(config.DirectoryName!);

			var source = Path.Combine(AppContext.BaseDirectory, ConfigFileName);
			try
			{
				if (File.Exists(source))
					File.Copy(source, config.FullName);
			}
			catch (IOException) when (File.Exists(config.FullName))
			{
				// Another process has just copied it.
			}
		}

		return config.FullName;
	}
}
