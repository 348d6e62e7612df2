/*
 * Loads the list of reference books from a web server and exposes them as item view models with a
 * current selection, then fetches a location string for the selected item on request. The server
 * address comes from the user session: it is the product whose Id equals Globals.PolynomId.
 * InitializeAsync must run first to fill Items; it moves State through Initializing to Normal, or
 * to Error on failure. Each request builds its own AuthenticatedHttpClient from the execution
 * context's authentication manager and disposes it when the request ends. A failed location
 * request logs a warning and shows a warning dialog on the UI thread.
 */
using Welletec.Common.Web.Integration;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Avalonia;
using Avalonia.Threading;
using Serilog;
using System.Net.Http.Json;
using System.Collections.ObjectModel;
using System.Text.Json.Nodes;
using System.Text;

namespace Welletec.Calculations.UI;

internal class ReferenceBookListViewModel : StatefulViewModelBase
{
    private readonly ILogger _Logger;
    private readonly ExecutionContext _ExecutionContext;
    private ReferenceBookListItemViewModel? _SelectedItem;

    public ReferenceBookListViewModel(ExecutionContext executionContext)
    {
        _Logger = Log.ForContext<ReferenceBookListViewModel>();
        _ExecutionContext = executionContext;

        Items = new ObservableCollection<ReferenceBookListItemViewModel>();
    }

    public ObservableCollection<ReferenceBookListItemViewModel> Items { get; }

    public ReferenceBookListItemViewModel? SelectedItem
    {
        get => _SelectedItem;
        set => SetFieldAndUpdateCommands(ref _SelectedItem, value);
    }

    public async Task InitializeAsync(CancellationToken cancellationToken)
    {
        // The selection is cleared before the items so SelectedItem never points at an item that
        // has left Items.
        SelectedItem = null;
        Items.Clear();

        State = ViewModelState.Initializing;

        try
        {
            var items = await GetReferenceBooksListAsync();

            foreach (var item in items)
            {
                Items.Add(new ReferenceBookListItemViewModel(item));
            }

            // A non-empty list always starts with its first item selected, and an empty list
            // leaves the selection null.
            if (Items.Count > 0)
            {
                SelectedItem = Items[0];
            }

            State = ViewModelState.Normal;
        }
        catch (Exception)
        {
            State = ViewModelState.Error;
            throw;
        }

        async Task<List<PolynomIdentifiableObjectDto>> GetReferenceBooksListAsync()
        {
            using var httpClient = new AuthenticatedHttpClient(_ExecutionContext.AuthenticationManager);
            // Any missing link in the chain from session to product to web server falls back to an
            // empty string.
            httpClient.BaseAddress = new Uri(_ExecutionContext.AuthenticationManager.UserSession?.ProductsKit?.Products.FirstOrDefault(item => item.Id == Globals.PolynomId)?.WebServer?.RemoteAddress ?? string.Empty);

            var response = await httpClient.PostAsync("/api/v1/reference/get-all", null);

            var items = await response.Content.ReadFromJsonAsync<IEnumerable<PolynomIdentifiableObjectDto>>(cancellationToken);
            // A JSON null body gives an empty list instead of null.
            return items?.ToList() ?? [];
        }
    }

    public async Task<string> GetSelectedItemLocationAsync(CancellationToken cancellationToken = default)
    {
        // With no selection, no request is sent and the result is an empty string.
        if (SelectedItem == null)
        {
            return string.Empty;
        }

        var result = await GetSelectedItemLocationAsync(SelectedItem.ObjectId, SelectedItem.TypeId);

        if (result == null)
        {
            // The dialog is posted and not awaited, so the caller gets the null result at once
            // while the dialog is still open.
            Dispatcher.UIThread.Post(async () =>
            {
                await MessageDialog.ShowAsync(Application.Current!.GetActiveWindow()!, Resources.CalculationsEditor,
                    "Не удалось получить строку расположения справочника", string.Empty, MessageDialogButton.OK, MessageDialogResult.OK, MessageDialogIcon.Warning);
            });
        }

        return result!;

        async Task<string?> GetSelectedItemLocationAsync(int objectId, int typeId)
        {
            using var httpClient = new AuthenticatedHttpClient(_ExecutionContext.AuthenticationManager);
            httpClient.BaseAddress = new Uri(_ExecutionContext.AuthenticationManager.UserSession?.ProductsKit?.Products.FirstOrDefault(item => item.Id == Globals.PolynomId)?.WebServer?.RemoteAddress ?? string.Empty);

            // The request body is sent as JSON of the form {"objectId":5,"typeId":2}.
            var request = new JsonObject()
            {
                { "objectId", objectId },
                { "typeId", typeId },
            };

            var response = await httpClient.PostAsync("/api/v1/classification-object/get-location", new StringContent(request.ToString(), Encoding.UTF8, "application/json"),
                cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                _Logger.Warning("Не удалось получить строку расположения справочника: {0}", response.ReasonPhrase);
            }

            // The response body is returned as a raw string only on a success status.
            return response.IsSuccessStatusCode
                ? await response.Content.ReadAsStringAsync(cancellationToken)
                : null;
        }
    }
}
