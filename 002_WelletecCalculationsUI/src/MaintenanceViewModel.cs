/*
 * Loads the server's maintenance operations and exposes them for selection. InitializeAsync must
 * run first. It builds an authenticated client from the execution context and wraps each fetched
 * operation in an OperationViewModel that shares that client. It then selects the first operation
 * and moves State from Initializing to Normal.
 */
using System.Collections.ObjectModel;
using Welletec.Common.Web.Integration;
using AvaloniaEdit.Utils;
using Welletec.Calculations.Web;

namespace Welletec.Calculations.UI;

internal class MaintenanceViewModel : StatefulViewModelBase
{
    private MaintenanceClient _MaintenanceClient;
    private OperationViewModel _SelectedOperation;

    public ObservableCollection<OperationViewModel> Operations { get; } = [];

    public MaintenanceViewModel()
    {

    }

    public OperationViewModel SelectedOperation
    {
        get => _SelectedOperation;
        set
        {
            // Returning early on an equal value avoids a redundant change notification and command
            // refresh.
            if (object.Equals(value, _SelectedOperation))
                return;
            _SelectedOperation = value;
            OnPropertyChanged(nameof(SelectedOperation));
            UpdateCommands();
        }
    }

    public async Task InitializeAsync(ExecutionContext executionContext)
    {
        State = ViewModelState.Initializing;

        var authenticatedClient = new AuthenticatedHttpClient(executionContext.AuthenticationManager);
        authenticatedClient.BaseAddress = Globals.GetServerUri(executionContext.AuthenticationManager);
        _MaintenanceClient = new MaintenanceClient(authenticatedClient);

        var operations = await _MaintenanceClient.GetAllOperationsAsync();

        Operations.AddRange(operations.Select(item => new OperationViewModel(item, _MaintenanceClient)));

        // FirstOrDefault leaves the selection null when the server returns no operations.
        SelectedOperation = Operations.FirstOrDefault();

        UpdateCommands();

        State = ViewModelState.Normal;
    }

}
