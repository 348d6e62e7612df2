/*
 * Keeps an in-memory set of products kits, keyed by kit id, fetched over HTTP from the common
 * server configured under "CommonServer". The host's start loads it once; a failure is only
 * logged, leaving the empty set so startup goes on. Afterwards UpdateAsync reloads only when given
 * a timestamp newer than the one held, and concurrent callers share one in-flight load. A
 * successful reload swaps the whole _Data record, so the readers see either the old set or the new
 * one, never a mix.
 */
using Welletec.Common.Web.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Calculations.Web.Server.Configuration;
using Welletec.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Welletec.Calculations.Web.Server.Features.Configuration;

internal class ProductsKitsManager : IHostedService
{
    private readonly Microsoft.Extensions.Configuration.IConfiguration _Configuration;
    private readonly IHttpClientFactory _HttpClientFactory;
    private readonly ILogger<ProductsKitsManager> _Logger;

    /// <summary>
    /// Holds the load started by UpdateAsync; it is read and set under _UpdateLock and set back to
    /// null only after a successful swap.
    /// </summary>
    private Task _UpdateTask;
    private readonly object _UpdateLock = new();
    /// <summary>
    /// Starts empty with a MinValue timestamp, so reads work before any load and any real timestamp
    /// passed to UpdateAsync counts as newer.
    /// </summary>
    private ProductsKitsData _Data = new();

    public ProductsKitsManager(Microsoft.Extensions.Configuration.IConfiguration configuration, IHttpClientFactory httpClientFactory, ILogger<ProductsKitsManager> logger)
    {
        _Configuration = configuration;
        _HttpClientFactory = httpClientFactory;
        _Logger = logger;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        try
        {
            // The exception is logged and swallowed, so an unreachable common server does not stop
            // the host from starting.
            _Data = await LoadAsync(cancellationToken);
            _Logger.LogInformation("Получен текущий набор комплектов продуктов");
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Не удалось получить текущий набор комплектов продуктов");
        }
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    public Task UpdateAsync(DateTimeOffset timestamp)
    {
        // Checked outside the lock against the current snapshot: with a snapshot stamped 5000 ms,
        // a call with 5000 ms or less returns at once and one with 6000 ms goes on to load.
        if (_Data.Timestamp >= timestamp)
        {
            return Task.CompletedTask;
        }

        // While a load is in flight, every caller gets that same task instead of sending a second
        // request; a finished one (a failed load is never cleared) does not hold a new load back.
        // The check and the start are made under one lock, so concurrent callers start one load.
        lock (_UpdateLock)
        {
            Task updateTask = _UpdateTask;

            if (updateTask != null && updateTask.IsCompleted == false)
            {
                return updateTask;
            }

            // The load runs without a cancellation token, and the continuation handles its
            // outcome, so callers awaiting the returned task do not receive the load's exception;
            // on failure the old data stays in place.
            updateTask = LoadAsync().ContinueWith(result =>
            {
                if (result.IsFaulted || result.Result == null)
                {
                    _Logger.LogError(result.Exception, "Не удалось обновить текущий набор комплектов продуктов");
                }
                else
                {
                    _ = Interlocked.Exchange(ref _Data, result.Result);
                    _UpdateTask = null;
                    _Logger.LogInformation("Обновлен текущий набор комплектов продуктов");
                }
            });

            _UpdateTask = updateTask;

            return updateTask;
        }
    }

    public ProductsKit[] GetProductsKits()
    {
        // Copies the current values into a new array, so callers get a snapshot unaffected by
        // later swaps.
        return _Data.ProductsKits.Values.ToArray();
    }

    public ProductsKit GetProductsKit(Guid kitId)
    {
        // Returns null for an unknown id instead of throwing.
        return _Data.ProductsKits.TryGetValue(kitId, out var kit) ? kit : null;
    }

    private async Task<ProductsKitsData> LoadAsync(CancellationToken cancellationToken = default)
    {
        // The settings are read again on every load, not once at construction.
        var commonServerConfig = _Configuration.GetSection("CommonServer").Get<CommonServerConfig>() ??
                                 throw new InvalidOperationException("Не удалось прочитать настройки общего сервера.");

        if (string.IsNullOrEmpty(commonServerConfig.RemoteAddress))
        {
            throw new InvalidOperationException("Не задан адрес общего сервера.");
        }

        // The relative snapshot path below is resolved against this base address.
        var httpClient = _HttpClientFactory.CreateClient();
        httpClient.BaseAddress = new Uri(commonServerConfig.RemoteAddress);

        using var response = await httpClient.PostAsync("/api/products-kits/get-snapshot", null, cancellationToken);

        if (!response.IsSuccessStatusCode)
        {
            // The response body is appended to the exception message so the server's reason
            // appears in the log.
            var content = await response.Content.ReadAsStringAsync(cancellationToken);
            throw new InvalidOperationException("Не удалось получить список комплектов продуктов." +
                                                Environment.NewLine + content);
        }

        var snapshot = await response.Content.ReadFromJsonAsync<ProductsKitsSnapshotDto>(cancellationToken) ??
                       new ProductsKitsSnapshotDto();
        // The snapshot timestamp is Unix milliseconds, so "5000" becomes five seconds after the
        // epoch; a missing or unparsable value stays MinValue, so the next UpdateAsync with any
        // real timestamp reloads.
        var timestamp = DateTimeOffset.MinValue;

        if (!string.IsNullOrEmpty(snapshot.Timestamp) && long.TryParse(snapshot.Timestamp, out var value))
        {
            timestamp = DateTimeOffset.FromUnixTimeMilliseconds(value);
        }

        return new ProductsKitsData
        {
            Timestamp = timestamp,
            ProductsKits = snapshot.ProductsKits.Select(item => new ProductsKit(item)).ToDictionary(item => item.Id, item => item)
        };
    }

    private sealed record ProductsKitsData
    {
        public DateTimeOffset Timestamp { get; init; } = DateTimeOffset.MinValue;

        public Dictionary<Guid, ProductsKit> ProductsKits { get; init; } = [];
    }
}
