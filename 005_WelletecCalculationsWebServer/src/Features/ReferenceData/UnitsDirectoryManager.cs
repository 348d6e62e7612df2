using System.Net.Http.Json;
using Welletec.Calculations.Web.Server.Features.Configuration;
using Welletec.Measurements;

namespace Welletec.Calculations.Web.Server.Features.ReferenceData;

/// <summary>
/// Загружает справочник единиц измерения с сервера Полином (его адрес и хранилище берутся из комплектов продуктов).
/// Запускается менеджером сервера после менеджера комплектов продуктов.
/// </summary>
internal class UnitsDirectoryManager(ProductsKitsManager productsKitsManager, IHttpClientFactory httpClientFactory, ILogger<UnitsDirectoryManager> logger) : IHostedService
{
	public async Task StartAsync(CancellationToken cancellationToken)
	{
		try
		{
			var polynom = productsKitsManager.GetProductsKits()
				.Select(item => item.GetProduct(Globals.PolynomId))
				.FirstOrDefault(item => !string.IsNullOrEmpty(item?.WebServer?.RemoteAddress) && item.Database != null)
				?? throw new InvalidOperationException(Resources.PolynomServerAddressNotFound);

			using var httpClient = httpClientFactory.CreateClient();
			httpClient.BaseAddress = new Uri(polynom.WebServer!.RemoteAddress);

			using var response = await httpClient.PostAsJsonAsync("api/v1/measure/get-all", new { storageName = polynom.Database!.Configuration }, cancellationToken);
			response.EnsureSuccessStatusCode();

			UnitsDirectory.Initialize(await response.Content.ReadAsStringAsync(cancellationToken));
			logger.LogInformation("Загружен справочник единиц измерения: {Count} родов величин.", UnitsDirectory.Instance.Natures.Count);
		}
		catch (Exception ex)
		{
			// As with the products kits, a failed load is only logged, so the server still starts.
			logger.LogError(ex, Resources.UnitsDirectoryIsNotInitialized);
		}
	}

	public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
}
