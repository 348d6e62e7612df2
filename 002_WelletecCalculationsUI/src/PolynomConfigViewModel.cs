/*
 * Wraps a polynom configuration DTO for editing: the reference-book location is read from and
 * written straight into the DTO's Locations, while the display name is kept only in this view
 * model. InitializeAsync finds that name by posting the location to the Polynom product's web
 * server, taken from the user session. It moves State through Initializing to Normal, or to Error
 * when the lookup throws. The select command works only in the Normal state; it opens a dialog and
 * stores both the chosen location and its name. ToConfig returns the same DTO instance that was
 * edited.
 */
using System.Net.Http.Json;
using System.Runtime;

namespace Welletec.Calculations.UI;

internal class PolynomConfigViewModel : StatefulViewModelBase
{
    private readonly Serilog.ILogger _Logger;
    private readonly Welletec.Calculations.Web.DataModels.PolynomConfigDto _DataSource;
    private readonly ExecutionContext _ExecutionContext;
    private readonly RelayCommand _SelectReferenceBookLocationCommand;
    private string _MaterialsAndSortamentsName;

    public PolynomConfigViewModel(Welletec.Calculations.Web.DataModels.PolynomConfigDto dataSource, GlobalConfigViewModel owner, ExecutionContext executionContext)
    {
        _Logger = Serilog.Log.ForContext<PolynomConfigViewModel>();
        _DataSource = dataSource;
        Owner = owner;
        _ExecutionContext = executionContext;
        // Starts empty and is filled later by InitializeAsync or by the select command.
        _MaterialsAndSortamentsName = string.Empty;        

        // The command can run only while State is Normal, so it is unavailable during
        // initialization and after a failed lookup.
        _SelectReferenceBookLocationCommand = CreateCommand(
            async _ => await SelectReferenceBookLocation(), 
            _ => State == ViewModelState.Normal);
    }

    public GlobalConfigViewModel Owner { get; }

    public string Storage => _DataSource.Storage;

    public string MaterialsAndSortamentsLocation
    {
        get => _DataSource.Locations.MaterialsAndSortaments;
        // Writes into the DTO rather than a local field, so the object returned by ToConfig
        // carries the new location.
        set => SetField(val => _DataSource.Locations.MaterialsAndSortaments = val,
            _DataSource.Locations.MaterialsAndSortaments, value);
    }

    public string MaterialsAndSortamentsName
    {
        get => _MaterialsAndSortamentsName;
        set => SetField(val => _MaterialsAndSortamentsName = val, _MaterialsAndSortamentsName, value);
    }    

    public ICommand SelectReferenceBookLocationCommand => _SelectReferenceBookLocationCommand;

    public Welletec.Calculations.Web.DataModels.PolynomConfigDto ToConfig() => _DataSource;

    public async Task InitializeAsync(CancellationToken cancellationToken)
    {
        // With no location there is nothing to look up: the name is left as it is and the view
        // model becomes usable at once.
        if(string.IsNullOrWhiteSpace(MaterialsAndSortamentsLocation))
        {
            State = ViewModelState.Normal;
            return;
        }

        State = ViewModelState.Initializing;

        try 
        {
            async Task<PolynomIdentifiableObjectDto?> GetKitReferenceBook(string location)
            {
                // When the session has no Polynom product or no address, the base address is built
                // from an empty string, and new Uri throws UriFormatException, which the outer
                // catch turns into the Error state.
                using var client = new AuthenticatedHttpClient(_ExecutionContext.AuthenticationManager)
                {
                    BaseAddress = new Uri(_ExecutionContext.AuthenticationManager.UserSession?.ProductsKit?.Products.FirstOrDefault(item => item.Id == Globals.PolynomId)?.WebServer?.RemoteAddress ?? string.Empty)
                };

                // Получим справочник по строке расположения.
                var result = await client.PostAsync("/api/v1/reference/get-by-location", new StringContent(location, System.Text.Encoding.UTF8, "application/xml"), cancellationToken);

                // A failed status is only logged and gives null rather than an exception, so the
                // name ends up empty while State still becomes Normal.
                if (!result.IsSuccessStatusCode) 
                {
                    _Logger.Warning("Не удалось получить справочник по строке расположения {0}: {1}", location, result.ReasonPhrase);
                }

                return result.IsSuccessStatusCode ? await result.Content.ReadFromJsonAsync<PolynomIdentifiableObjectDto>(cancellationToken) : null;
            }

            // A missing reference book, or one without a name, gives an empty name.
            MaterialsAndSortamentsName = (await GetKitReferenceBook(MaterialsAndSortamentsLocation))?.Name ?? string.Empty;
            State = ViewModelState.Normal;
        }
        catch(Exception) 
        {
            // Any exception, cancellation included, leaves the view model in Error before it
            // reaches the caller.
            State = ViewModelState.Error;
            throw;
        }
    }
    
    private async Task SelectReferenceBookLocation()
    {
        var dlg = new SelectReferenceBookDialog();

        // Nothing changes unless the dialog returns true and supplies both a reference book and a
        // non-empty location.
        if(!await dlg.ShowDialog<bool>(Application.Current.GetActiveWindow()) || dlg.ReferenceBook == null || string.IsNullOrEmpty(dlg.ReferenceBookLocation))
            return;
        
        MaterialsAndSortamentsLocation = dlg.ReferenceBookLocation;
        MaterialsAndSortamentsName = dlg.ReferenceBook.Name;
    }
}
