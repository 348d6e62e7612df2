/*
 * Wraps one calculation record for editing and saving, writing each property straight into the
 * record it was given. The name is checked against a list of names that are already taken.
 * SaveAsync creates the record when it has no Id yet and updates it otherwise. A validation
 * failure is mapped onto the properties as errors, and any other failure is logged and reported in
 * a dialog.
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
    internal class CalculationViewModel : StatefulViewModelBase
    {
        /// <summary>
        /// The record being edited; the setters write into it at once, so the caller's object
        /// changes even before a save.
        /// </summary>
        private readonly CalculationDto _DataSource;
        /// <summary>
        /// Names the calculation may not use, matched without regard to case.
        /// </summary>
        private readonly List<string> _ProhibitedNames;
        private readonly ExecutionContext _ExecutionContext;
        private readonly ILogger _Logger = Log.ForContext<CalculationViewModel>();

        public CalculationViewModel(CalculationDto dataSource, List<string> prohibitedNames, ExecutionContext executionContext)
        {
            _DataSource = dataSource;
            _ProhibitedNames = prohibitedNames;
            _ExecutionContext = executionContext;
        }

        public string Name
        {
            get
            {
                return _DataSource.Name;
            }
            set
            {
                // Validation runs only after SetField accepts the change, and the new name is
                // already stored in the record when the checks run.
                if (!SetField(val => _DataSource.Name = val, _DataSource.Name, value))
                    return;

                ClearValidationErrors(nameof(Name));
                if (string.IsNullOrEmpty(Name))
                {
                    AddValidationError(nameof(Name), Welletec.Resources.ValueRequired);
                    return;
                }
                // With "Pump" in the list, entering "PUMP" fails this check, because the
                // comparison is invariant-culture and ignores case.
                if (_ProhibitedNames.Any(item => item.Equals(Name, StringComparison.InvariantCultureIgnoreCase)))
                {
                    AddValidationError(nameof(Name), Resources.ElementWithSomeNameAlreadyExists);
                    return;
                }
            }
        }

        public string Description
        {
            get
            {
                return _DataSource.Description;
            }
            set
            {
                SetField(val => _DataSource.Description = val, _DataSource.Description, value);
            }
        }

        public bool IsFinal
        {
            get
            {
                return _DataSource.IsFinal;
            }
            set
            {
                SetField(val => _DataSource.IsFinal = val, _DataSource.IsFinal, value);
            }
        }

        public byte[]? Slide
        {
            get
            {
                return _DataSource.Slide;
            }
            set
            {
                SetField(val => _DataSource.Slide = val, _DataSource.Slide, value);
            }
        }

        /// <summary>
        /// A record that has never been saved (empty Id) can still switch between a calculation and
        /// a group; after that the choice is fixed.
        /// </summary>
        public bool CanChangeIsFinal => _DataSource.Id == Guid.Empty;

        public async Task<bool> SaveAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                // An empty Id marks a record not yet stored on the server, so it is created; any
                // other Id is updated in place.
                if (_DataSource.Id == Guid.Empty)
                    await _ExecutionContext.Directory.Calculations.CreateAsync(_DataSource, cancellationToken);
                else
                    await _ExecutionContext.Directory.Calculations.UpdateAsync(_DataSource, cancellationToken);
                return true;
            }
            catch (ValidationException ex)
            {
                _Logger.Warning(ex, "Не удалось выполнить валидацию при сохранении {CalculationType} {CalculationName}", _DataSource.IsFinal ? "расчёта" : "группы расчётов", _DataSource.Name);
                // Server-side errors come as key and message lists, and each message is attached
                // to the property named by its key so the form can show it.
                if (ex.Errors != null && ex.Errors.Count > 0)
                {
                    foreach (var error in ex.Errors)
                        error.Value.ToList().ForEach(item => AddValidationError(error.Key, item));
                }
                else
                {
                    // Post queues the dialog on the UI thread and does not wait for it, so
                    // SaveAsync returns false at once.
                    Dispatcher.UIThread.Post(async () =>
                    {
                        await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex);
                    });
                }
                return false;
            }
            catch (Exception ex)
            {
                // The log message says whether an add or an update failed, using the same empty-Id
                // test as the save.
                string template = _DataSource.Id == Guid.Empty ?
                    "Не удалось добавить {CalculationType} {CalculationName}" :
                    "Не удалось обновить {CalculationType} {CalculationName}";

                _Logger.Error(ex, template, _DataSource.IsFinal ? "расчёт" : "группу расчётов", _DataSource.Name);
                Dispatcher.UIThread.Post(async () =>
                {
                    await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex);
                });
                // Failures are reported and turned into false, not rethrown, so callers only need
                // to check the result.
                return false;
            }
        }
    }
}
