/*
 * Edits the global settings: the number of decimal places and one child view model per polynomial
 * configuration. The children are initialized one after another before the state becomes Normal.
 * SaveAsync sends the whole settings record back in one update.
 */
using Welletec.Avalonia;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.Web.DataModels;
using Avalonia;
using Avalonia.Threading;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Calculations.UI
{
    internal class GlobalConfigViewModel : StatefulViewModelBase
    {
        private readonly ILogger _Logger;
        private readonly GlobalConfigDto _DataSource;
        private readonly ExecutionContext _ExecutionContext;
        /// <summary>
        /// Held as an int apart from the record, so input outside the byte range can be shown with
        /// an error without being written to the record.
        /// </summary>
        private int _DecimalPlaces;

        public GlobalConfigViewModel(GlobalConfigDto dataSource, List<string> existingStorages, ExecutionContext executionContext)
        {
            _Logger = Log.ForContext<GlobalConfigViewModel>();
            _DataSource = dataSource;
            _DecimalPlaces = dataSource.DecimalPlaces;
            _ExecutionContext = executionContext;
            Configurations = new List<PolynomConfigViewModel>();
            // Only configurations whose Storage appears in existingStorages get a view model; the
            // others stay in the record but are not shown.
            foreach (var item in _DataSource.Polynom.Where(item => existingStorages.Contains(item.Storage)))
                Configurations.Add(new PolynomConfigViewModel(item, this, _ExecutionContext));
        }

        public List<PolynomConfigViewModel> Configurations { get; }

        public int DecimalPlaces
        {
            get
            {
                return _DecimalPlaces;
            }
            set
            {
                if (!SetField(val => _DecimalPlaces = val, _DecimalPlaces, value))
                    return;

                ClearValidationErrors(nameof(DecimalPlaces));
                // Entering 300 gives a range error and the record keeps its last valid value;
                // entering 2 passes and is stored as the byte 2.
                if ((_DecimalPlaces > byte.MaxValue) || (_DecimalPlaces < 0))
                {
                    AddValidationError(nameof(DecimalPlaces), string.Format(Welletec.Resources.ValueMustBeInRange, 0, byte.MaxValue));
                    return;
                }

                _DataSource.DecimalPlaces = (byte)value;
            }
        }

        public async Task InitializeAsync(CancellationToken cancellationToken)
        {
            // With no configurations there is nothing to load, so the state becomes Normal without
            // passing through Initializing.
            if (Configurations.Count == 0)
            {
                State = ViewModelState.Normal;
                return;
            }

            State = ViewModelState.Initializing;
            try
            {
                foreach (var item in Configurations)
                    await item.InitializeAsync(cancellationToken);
                State = ViewModelState.Normal;
            }
            catch (Exception)
            {
                // The state is set to Error before the exception is rethrown, so the view shows
                // the failure while the caller still receives it.
                State = ViewModelState.Error;
                throw;
            }
        }

        public async Task<bool> SaveAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                await _ExecutionContext.GlobalConfiguration.UpdateAsync(_DataSource, cancellationToken);
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged and shown in a dialog queued on the UI thread; the method
                // returns false and does not rethrow.
                _Logger.Error(ex, "Не удалось обновить глобальные настройки");
                Dispatcher.UIThread.Post(async () =>
                {
                    await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex);
                });
                return false;
            }
        }
    }
}
