/*
 * Builds the maintenance dialog and loads its list of operations. The constructor sets a new view
 * model as the data context. On the first Loaded event, an ExecutionContext found among the
 * resources is passed to the view model's InitializeAsync. Any failure there is logged, sets the
 * view model to the Error state and is shown in a message dialog.
 */
using System.Linq;
using System.Threading.Tasks;
using Welletec.Avalonia.Controls;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Welletec.Data.Manipulation;
using Avalonia.Markup.Xaml;
using Serilog;

namespace Welletec.Calculations.UI
{
    public partial class MaintenanceDialog : CustomDialog
    {
        private readonly ILogger _Logger;
        private readonly MaintenanceViewModel _ViewModel;

        public MaintenanceDialog()
        {
            InitializeComponent();
            _Logger = Log.ForContext<MaintenanceDialog>();
            _ViewModel = new MaintenanceViewModel();
            DataContext = _ViewModel;
            Loaded += OnLoaded;
        }

        /// <inheritdoc/>
        protected override void OnClosing(WindowClosingEventArgs e)
        {
            // Closing is refused while any operation is in the InProgress state.
            if (_ViewModel.Operations.Any(item => item.State == OperationState.InProgress))
            {
                e.Cancel = true;
                return;
            }
            base.OnClosing(e);
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler first means the resource lookup and the load run only on the
            // first Loaded event.
            Loaded -= OnLoaded;
            await InitializeAsync();
        }

        #region Создание

        private async Task InitializeAsync()
        {
            // Without an ExecutionContext resource nothing is loaded and no error is reported, so
            // the view model keeps the state it started in.
            if (this.TryFindResource(typeof(ExecutionContext), null, out var resource) &&
                resource is ExecutionContext context)
            {
                try
                {
                    await _ViewModel.InitializeAsync(context);
                }
                catch (Exception ex)
                {
                    // An exception escaping the async void Loaded handler would end the program, so
                    // it is shown here and the operations stay hidden.
                    _Logger.Error(ex, "Не удалось получить список операций обслуживания.");
                    _ViewModel.State = ViewModelState.Error;
                    await MessageDialog.ShowException(this.GetActiveWindow(), UI.Resources.CalculationsEditor, ex);
                }
            }
        }

        #endregion Создание
    }
}
