/*
 * Loads the global configuration into a dialog, adds an entry for each component storage the
 * server reports that the configuration lacks, and saves it when OK is pressed. On first load,
 * InitializeAsync fetches the configuration and the component list through the ExecutionContext
 * found in resources. It then builds the view model that becomes the DataContext and binds the
 * root grid's visibility to its State. OnOk needs that view model, so the dialog stays open until
 * it exists and has no errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Welletec.Avalonia.Controls;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.Web.DataModels;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Integration;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Serilog;

namespace Welletec.Calculations.UI;

public partial class GlobalConfigEditDialog : CustomDialog
{
    private readonly ILogger _Logger;
    /// <summary>
    /// Null until InitializeAsync succeeds, and OnOk refuses to close while it is null.
    /// </summary>
    private GlobalConfigViewModel? _GlobalConfigViewModel;

    public GlobalConfigEditDialog()
    {
        InitializeComponent();

        _Logger = Log.ForContext<GlobalConfigEditDialog>();

        Loaded += OnLoaded;
    }

    protected override bool OnOk()
    {
        if (_GlobalConfigViewModel == null || _GlobalConfigViewModel.HasErrors)
            return false;

        // Saving runs off the UI thread, and the continuation returns to the UI context. It closes
        // the dialog with true only when SaveAsync returned true, so a fault or a false result
        // leaves the dialog open.
        Task.Run(async () => await _GlobalConfigViewModel.SaveAsync()).
            ContinueWith(task =>
            {
                if (task.IsFaulted || !task.Result)
                    return;

                Close(true);
            }, TaskScheduler.FromCurrentSynchronizationContext());

        // The base class never closes the dialog itself, so closing happens only in the
        // continuation above.
        return false;
    }

    private async void OnLoaded(object? sender, RoutedEventArgs e)
    {
        // Unsubscribing first makes initialization run once even if Loaded fires again.
        Loaded -= OnLoaded;

        await InitializeAsync();
    }

    private async Task InitializeAsync()
    {
        // Without an ExecutionContext resource nothing is loaded and the view model stays null.
        if (!this.TryFindResource(typeof(ExecutionContext), out var executionContextObject) ||
            executionContextObject is not ExecutionContext executionContext)
            return;

        try
        {
            var globalConfig = await executionContext.GlobalConfiguration.GetAsync();

            var comps = await GetComponentsAsync(executionContext);

            // With components [A, B] and a Polynom holding only A, one entry with Storage B is
            // added.
            foreach (var item in comps.Where(item => globalConfig.Polynom.FirstOrDefault(cStorage => cStorage.Storage == item) == null))
            {
                globalConfig.Polynom.Add(new() { Storage = item });
            }

            _GlobalConfigViewModel = new(globalConfig, comps ?? new(), executionContext);

            DataContext = _GlobalConfigViewModel;

            var binding = new Binding("State", BindingMode.Default)
            {
                Converter = new EnumToBoolConverter(),
                ConverterParameter = "Normal"
            };

            // The grid is shown only while State equals Normal.
            _RootGrid.Bind(global::Avalonia.Visual.IsVisibleProperty, binding);

            await _GlobalConfigViewModel.InitializeAsync(CancellationToken.None);           
        }
        catch (Exception exception)
        {
            _Logger.Error(exception, "Не удалось получить глобальные настройки.");

            await MessageDialog.ShowException(global::Avalonia.Application.Current.GetActiveWindow(), UI.Resources.CalculationsEditor, exception);
        }
    }

    private async Task<List<string>?> GetComponentsAsync(ExecutionContext executionContext)
    {
        try
        {
            using var http = new AuthenticatedHttpClient(executionContext.AuthenticationManager)
            {
                BaseAddress = executionContext.AuthenticationManager.CommonServerAddress
            };

            using var response = await http.PostAsync($"api/products/{Globals.PolynomId}/get-components", null);
            var result = JsonNode.Parse(await response.Content.ReadAsStringAsync());
            // Unparseable-to-null JSON, or a missing or empty databases array, yields an empty
            // list rather than null.
            if (result == null)
                return [];

            var databases = result["databases"]?.AsArray();
            if (databases == null || databases.Count == 0)
                return [];

            var list = new List<ProductDatabaseDto>();

            foreach (var item in databases)
            {
                var database = item.Deserialize<ProductDatabaseDto>();

                // Entries that deserialize to null are skipped.
                if (database != null)
                    list.Add(database);
            }

            return list.Select(item => item.Configuration).ToList();
        }
        catch (Exception exception)
        {
            _Logger.Error(exception, "Не удалось получить список хранилищ ПОЛИНОМ:MDM.");

            await MessageDialog.ShowException(global::Avalonia.Application.Current.GetActiveWindow(), UI.Resources.CalculationsEditor, exception);
        }

        // Reached only after an exception, which has already been logged and shown to the user.
        return [];
    }    
}
