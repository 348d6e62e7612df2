/*
 * Represents one maintenance operation with its steps and a command that starts it on the server.
 * After a successful start, the operation is marked InProgress locally, which disables the
 * command. A background loop then polls the server every two seconds and posts each fresh record
 * to the UI thread. Polling stops when the operation leaves InProgress or the loop is cancelled,
 * and then commands are re-evaluated.
 */
using System.Collections.ObjectModel;
using Welletec.Data.Manipulation;
using System.Windows.Input;
using AvaloniaEdit.Utils;
using Serilog;
using Welletec.Calculations.Web;

namespace Welletec.Calculations.UI;

internal class OperationViewModel : ViewModelBase
{
    private static readonly TimeSpan _RefreshInterval = TimeSpan.FromSeconds(2);

    private readonly MaintenanceClient _MaintenanceClient;
    private readonly ILogger _Logger = Log.ForContext<OperationViewModel>();

    private CancellationTokenSource _RefreshCancellationTokenSource;
    private OperationDto _DataSource;

    public OperationViewModel(OperationDto dataSource, MaintenanceClient maintenanceClient)
    {
        _DataSource = dataSource;
        _MaintenanceClient = maintenanceClient;
        Steps = new ObservableCollection<OperationStepViewModel>();
        foreach (var step in dataSource.Steps.Select(step => new OperationStepViewModel(step)))
        {
            Steps.Add(step);
        }

        // Starting is allowed only while the operation is not InProgress, the same condition
        // RunOperation checks before calling the server.
        StartCommand = CreateCommand(
            async _ => await RunOperation(),
            _ => _DataSource.State != OperationState.InProgress
        );
    }

    public Guid Id => _DataSource.Id;

    public string Name => _DataSource.Name;

    public OperationState State => _DataSource.State;

    public ObservableCollection<OperationStepViewModel> Steps { get; }

    public ICommand StartCommand { get; }

    private async Task RunOperation()
    {
        if (_DataSource.State == OperationState.InProgress)
        {
            return;
        }

        // Local state changes only after the server call returns; if it throws, the operation
        // keeps its previous state and no polling starts.
        await _MaintenanceClient.StartOperationAsync(_DataSource.Id);
        _DataSource.State = OperationState.InProgress;
        OnPropertyChanged(nameof(State));
        UpdateCommands();
        StartRefreshLoop();
    }

    private void Update(OperationDto dataSource)
    {
        _DataSource = dataSource;
        OnPropertyChanged(nameof(Id));
        OnPropertyChanged(nameof(Name));
        OnPropertyChanged(nameof(State));

        // Step view models are rebuilt from scratch on each refresh rather than matched to the
        // existing ones.
        Steps.Clear();
        Steps.AddRange(dataSource.Steps.Select(step => new OperationStepViewModel(step)));
    }

    private void StartRefreshLoop()
    {
        _RefreshCancellationTokenSource = new CancellationTokenSource();
        var cancellationToken = _RefreshCancellationTokenSource.Token;
        _ = Task.Run(async () =>
        {
            using var timer = new PeriodicTimer(_RefreshInterval);

            // Ends through cancellation, a disposed timer or the operation leaving InProgress.
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // WaitForNextTickAsync returns false once the timer is disposed, which ends
                    // the loop.
                    if (!await timer.WaitForNextTickAsync(cancellationToken).ConfigureAwait(false))
                    {
                        break;
                    }

                    var operation = await _MaintenanceClient.GetOperationByIdAsync(_DataSource.Id, cancellationToken).ConfigureAwait(false);

                    // Update changes bound properties and the Steps collection, so it is posted to
                    // the UI thread; the stop check below reads the fetched record directly.
                    global::Avalonia.Threading.Dispatcher.UIThread.Post(() => Update(operation));
                    if (operation.State != OperationState.InProgress) break;
                }
                catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
                {
                    // Other failures are only logged, so a transient server error leaves polling
                    // running until the next tick.
                    _Logger?.Error(ex, "Не удалось обновить данные операции.");
                }
            }

            // After the loop ends, the token source is released and commands are re-evaluated on
            // the UI thread so Start reflects the final state.
            _RefreshCancellationTokenSource.Dispose();
            _RefreshCancellationTokenSource = null;
            global::Avalonia.Threading.Dispatcher.UIThread.Post(UpdateCommands);
        }, cancellationToken);
    }
}
