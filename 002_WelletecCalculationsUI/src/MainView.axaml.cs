/*
 * After loading, creates an execution context, registers it with the application and puts the view
 * in its normal state, or else shuts down or shows the failure as an error state.
 */
using Welletec.Avalonia;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.Web.Client;
using Welletec.Common.Web.Integration;
using Welletec.Extensions;
using Avalonia.Interactivity;

namespace Welletec.Calculations.UI;

public partial class MainView : StatefulView
{
    private ExecutionContext? _ExecutionContext;

    public MainView()
    {
        InitializeComponent();

        Loaded += OnLoaded;
    }

    private async void OnLoaded(object? sender, RoutedEventArgs args)
    {
        // Unsubscribing first keeps this setup from running again if the view loads a second time.
        Loaded -= OnLoaded;

        try
        {
            _ExecutionContext = await ExecutionContext.CreateAsync(CancellationToken.None);

            // Set only after creation succeeds, so a failed start never registers a context.
            Application.Current.SetExecutionContext(_ExecutionContext);

            State = StatefulViewState.Normal;
            StateDescription = string.Empty;
        }
        catch (SecondAppInstanceException)
        {
            Application.Current.Shutdown();
        }
        catch (AuthenticationCancelledException)
        {
            Application.Current.Shutdown();
        }
        catch (AccessDeniedException ex)
        {
            // Denied access is shown to the user before shutdown, while unexpected failures keep
            // the app open in the error state.
            await MessageDialog.ShowException(Application.Current.GetActiveWindow(), UI.Resources.CalculationsEditor, ex);
            Application.Current.Shutdown();
        }
        catch (Exception ex)
        {
            State = StatefulViewState.Error;
            StateDescription = ex.GetMessage() ?? string.Empty;
        }
    }
}
