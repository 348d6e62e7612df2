/*
 * Backs the editable list of one calculation's parameters. InitializeAsync loads the calculation's
 * own and inherited parameters from _Context.Directory.Parameters into a sorted collection and
 * selects the first one. Keyboard-bound commands then add, edit, delete, reorder, copy, cut and
 * paste entries. Every command's can-execute check requires State Normal and a data source, which
 * InitializeAsync provides only after a successful load. Server calls run on a thread-pool task,
 * and the local list and selection change in continuations on the captured synchronization
 * context. Copy, cut and paste share state through ClipboardManager's stored object and paste
 * mode, and a move-paste deletes the source only after its copy exists here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Welletec.Avalonia;
using Welletec.Avalonia.Dialogs;
using Welletec.Collections;

using Welletec.Calculations.Web;
using Welletec.Calculations.Web.DataModels;


using Serilog;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;
using static Welletec.Avalonia.Extensions.ApplicationExtensions;

namespace Welletec.Calculations.UI
{
    /// <summary>
    /// Модель представления для параметров расчёта.
    /// </summary>
    internal class CalculationParametersViewModel : StatefulViewModelBase
    {
        /// <summary>
        /// Log.
        /// </summary>
        readonly ILogger _Logger = Log.ForContext<CalculationParametersViewModel>();

        /// <summary>
        /// Контекст выполнения. 
        /// </summary>
        private readonly ExecutionContext _Context;

        /// <summary>
        /// Источник данных.
        /// </summary>
        private readonly CalculationDto _DataSource;

        /// <summary>
        /// Команда добавления параметра.
        /// </summary>
        private readonly RelayCommand _AddParameterCommand;

        /// <summary>
        /// Команда изменения параметра.
        /// </summary>
        private readonly RelayCommand _EditParameterCommand;

        /// <summary>
        /// Команда удаления параметра.
        /// </summary>
        private readonly RelayCommand _RemoveParameterCommand;

        /// <summary>
        /// Команда перемещения параметра вниз.
        /// </summary>
        private readonly RelayCommand _MoveParameterDownCommand;

        /// <summary>
        /// Команда перемещения параметра вверх.
        /// </summary>
        private readonly RelayCommand _MoveParameterUpCommand;

        /// <summary>
        /// Команда перемещения параметра в начало.
        /// </summary>
        private readonly RelayCommand _MoveParameterFirstCommand;

        /// <summary>
        /// Команда перемещения параметра в конец.
        /// </summary>
        private readonly RelayCommand _MoveParameterLastCommand;

        /// <summary>
        /// Команда копирования параметра.
        /// </summary>
        private readonly RelayCommand _CopyParameterCommand;

        /// <summary>
        /// Команда вырезки параметра.
        /// </summary>
        private readonly RelayCommand _CutParameterCommand;

        /// <summary>
        /// Команда вставки параметра.
        /// </summary> 
        private readonly RelayCommand _PasteParameterCommand;

        /// <summary>
        /// Выбранный параметр расчёта.
        /// </summary>
        private CalculationParameterViewModel _SelectedParameter;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="dataSource">Источник данных.</param>
        /// <param name="context">Контекст выполнения.</param>
        public CalculationParametersViewModel(CalculationDto dataSource, ExecutionContext context)
        {
            // The data source may be null: InitializeAsync then leaves the list empty, and every
            // command stays disabled because each can-execute check tests _DataSource.
            _DataSource = dataSource;
            _Context = context;

            // MonitoredParameters names the item properties ValueSourceType, OrderStep and
            // Designation. SwapSelectedParameter changes OrderStep on two items in place, and
            // EditParameter can change all three through ApplyParameterData, so these names link
            // the collection to those in-place changes.
            Parameters = new SortedObservableCollection<CalculationParameterViewModel>(new CalculationParameterViewModelComparer());
            Parameters.MonitoredParameters.AddRange(new[] { nameof(CalculationParameterViewModel.ValueSourceType), nameof(CalculationParameterViewModel.OrderStep), nameof(CalculationParameterViewModel.Designation) });

            // Add needs only State Normal and a data source, not a selection, so it works on an
            // empty list. It is bound to Ctrl+N.
            _AddParameterCommand = CreateCommand(
                async param => { await AddParameter(); },
                param => State == ViewModelState.Normal && _DataSource != null);
            _AddParameterCommand.GestureKey = Key.N;
            _AddParameterCommand.GestureModifier = KeyModifiers.Control;

            // Edit, Remove and Cut refuse inherited parameters, which come from the WithInherited
            // load. Copy, further down, is the only command that accepts an inherited selection.
            _EditParameterCommand = CreateCommand(
                async param => { await EditParameter(); },
                param => State == ViewModelState.Normal && _DataSource != null && SelectedParameter is not null && !SelectedParameter.IsInherited);
            _EditParameterCommand.GestureKey = Key.F3;

            _RemoveParameterCommand = CreateCommand(
                async param => { await RemoveParameter(); },
                param => State == ViewModelState.Normal && _DataSource != null && SelectedParameter is not null && !SelectedParameter.IsInherited);
            _RemoveParameterCommand.GestureKey = Key.Delete;

            // Down and Last share CanMoveParameterDown, and Up and First share CanMoveParameterUp,
            // so Ctrl+Down and Ctrl+Shift+Down always enable together, as do the two Up gestures.
            _MoveParameterDownCommand = CreateCommand(
                async param => { await MoveParameterDown(); }, 
                param => CanMoveParameterDown());
            _MoveParameterDownCommand.GestureKey = Key.Down;
            _MoveParameterDownCommand.GestureModifier = KeyModifiers.Control;

            _MoveParameterUpCommand = CreateCommand(
                async param => { await MoveParameterUp(); },
                param => CanMoveParameterUp());
            _MoveParameterUpCommand.GestureKey = Key.Up;
            _MoveParameterUpCommand.GestureModifier = KeyModifiers.Control;

            _MoveParameterFirstCommand = CreateCommand(
                async param => { await MoveParameterFirst(); },
                param => CanMoveParameterUp());
            _MoveParameterFirstCommand.GestureKey = Key.Up;
            _MoveParameterFirstCommand.GestureModifier = KeyModifiers.Control | KeyModifiers.Shift;

            _MoveParameterLastCommand = CreateCommand(
                async param => { await MoveParameterLast(); },
                param => CanMoveParameterDown());
            _MoveParameterLastCommand.GestureKey = Key.Down;
            _MoveParameterLastCommand.GestureModifier = KeyModifiers.Control | KeyModifiers.Shift;

            // Unlike Cut, Copy accepts inherited parameters. Its action is synchronous, so there
            // is no await here.
            _CopyParameterCommand = CreateCommand(
                param => { CopyParameter(); },
                param => State == ViewModelState.Normal && _DataSource != null && SelectedParameter is not null);
            _CopyParameterCommand.GestureKey = Key.C;
            _CopyParameterCommand.GestureModifier = KeyModifiers.Control;

            _CutParameterCommand = CreateCommand(
                async param => { await CutParameter(); },
                param => State == ViewModelState.Normal && _DataSource != null && SelectedParameter is not null && !SelectedParameter.IsInherited);
            _CutParameterCommand.GestureKey = Key.X;
            _CutParameterCommand.GestureModifier = KeyModifiers.Control;

            // Paste needs a CalculationParameterViewModel on the clipboard. A Copy can be pasted
            // into any calculation, but a Move only into a calculation other than the source's
            // own. Example: cut a parameter of calculation A; pasting into A stays disabled, while
            // pasting into B is enabled.
            _PasteParameterCommand = CreateCommand(
                async param => { await PasteParameter(); },
                param => State == ViewModelState.Normal && _DataSource != null
                    && ClipboardManager.StoredObject is CalculationParameterViewModel
                    && (ClipboardManager.PasteMode == ClipboardPasteMode.Copy || (ClipboardManager.StoredObject as CalculationParameterViewModel).ToParameter().CalculationId != _DataSource.Id));
            _PasteParameterCommand.GestureKey = Key.V;
            _PasteParameterCommand.GestureModifier = KeyModifiers.Control;
        }


        /// <summary>
        /// Параметры расчёта.
        /// </summary>
        public SortedObservableCollection<CalculationParameterViewModel> Parameters { get; }

        /// <summary>
        /// Выбранный параметр расчёта.
        /// </summary>
        public CalculationParameterViewModel SelectedParameter
        {
            get => _SelectedParameter;
            // Most can-execute checks above read SelectedParameter, so the setter must refresh the
            // commands as well as store the field; a plain field write would leave the buttons and
            // gestures stale.
            set => SetFieldAndUpdateCommands(ref _SelectedParameter, value, nameof(SelectedParameter));
        }


        /// <summary>
        /// Команда добавления параметра.
        /// </summary>
        public ICommand AddParameterCommand => _AddParameterCommand;

        /// <summary>
        /// Команда изменения параметра.
        /// </summary>
        public ICommand EditParameterCommand => _EditParameterCommand;

        /// <summary>
        /// Команда удаления параметра.
        /// </summary>
        public ICommand RemoveParameterCommand => _RemoveParameterCommand;

        /// <summary>
        /// Команда перемещения параметра вниз.
        /// </summary>
        public ICommand MoveParameterDownCommand => _MoveParameterDownCommand;

        /// <summary>
        /// Команда перемещения параметра вверх.
        /// </summary>
        public ICommand MoveParameterUpCommand => _MoveParameterUpCommand;

        /// <summary>
        /// Команда перемещения параметра в начало.
        /// </summary>
        public ICommand MoveParameterFirstCommand => _MoveParameterFirstCommand;

        /// <summary>
        /// Команда перемещения параметра в конец.
        /// </summary>
        public ICommand MoveParameterLastCommand => _MoveParameterLastCommand;

        /// <summary>
        /// Команда копирования параметра.
        /// </summary>
        public ICommand CopyParameterCommand => _CopyParameterCommand;

        /// <summary>
        /// Команда вырезки параметра.
        /// </summary> 
        public ICommand CutParameterCommand => _CutParameterCommand;

        /// <summary>
        /// Команда вставки параметра.
        /// </summary>
        public ICommand PasteParameterCommand => _PasteParameterCommand;


        /// <summary>
        /// Инициализирует список параметров расчёта.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Асинхронная операция.</returns>
        public async Task InitializeAsync(CancellationToken cancellationToken)
        {
            // The list is cleared before the null check, so a null data source still leaves no
            // stale items and no selection.
            SelectedParameter = null;
            Parameters.Clear();

            if (_DataSource == null)
            {
                return;
            }

            // Every command requires State Normal, so all of them are disabled while the load
            // runs.
            State = ViewModelState.Initializing;

            try
            {
                // WithInherited also returns parameters of ancestors, which appear with
                // IsInherited set. The user can only copy these or use them as swap boundaries.
                var parameters = await _Context.Directory.Parameters.FindAsync(new FindParametersRequestDto
                {
                    CalculationId = _DataSource.Id,
                    WithInherited = true,
                    WithPaths = true
                }, cancellationToken);

                foreach (var parameterDto in parameters)
                {
                    // Each DTO is wrapped with the same data source and context, and the sorted
                    // collection decides its position.
                    Parameters.Add(new CalculationParameterViewModel(parameterDto, _DataSource, _Context));
                }

                if (Parameters.Count > 0)
                {
                    // FirstOrDefault picks the first item in sorted order, so the
                    // selection-dependent commands are usable right after loading.
                    SelectedParameter = Parameters.FirstOrDefault();
                }

                State = ViewModelState.Normal;
            }
            catch (Exception ex)
            {
                // A failure, including cancellation through the token, ends in State Error. It is
                // logged and not rethrown, so the caller's await completes normally and every
                // command stays disabled.
                State = ViewModelState.Error;

                _Logger.Error(ex, "Не удалось инициализировать список параметров {CalculationType} {CalculationName}",
                    _DataSource.IsFinal ? "расчёта" : "группы расчётов",
                    _DataSource.Name);
            }
        }

        /// <summary>
        /// Добавляет параметр.
        /// </summary>
        /// <returns>Асинхронная операция.</returns>
        private async Task AddParameter()
        {
            if (_DataSource == null)
            {
                return;
            }

            // The dialog gets DTO snapshots of every current parameter, inherited ones included,
            // together with the new blank DTO.
            var parametersData = Parameters.Select(item => item.ToParameter()).ToList();
            // The new DTO is bound to this calculation and visible by default. The dialog fills in
            // the rest.
            var newParameter = new ParameterDto
            {
                CalculationId = _DataSource.Id,
                IsVisible = true
            };
            var dlg = new ParameterEditDialog(parametersData, newParameter)
            {
                Title = Resources.CreateParameterTitle
            };

            HtmlHelpProvider.SetTopic(dlg, "ce_add_and_edit_calc_main_param");

            // ShowDialog<bool> yields false when the dialog is closed without a true result, so
            // nothing is added.
            if (!await dlg.ShowDialog<bool>(Application.Current.GetActiveWindow()))
            {
                return;
            }

            // The view model is built from the dialog's Parameter, not from the local
            // newParameter.
            var parameterVM = new CalculationParameterViewModel(dlg.Parameter, _DataSource, _Context);

            // Отложенное добавление, чтобы исключить тормоза.
            Dispatcher.UIThread.Post(() => { Parameters.Add(parameterVM); });
            // The two posts run in the order queued, so the selection is set only after the item
            // is in the collection.
            Dispatcher.UIThread.Post(() => { SelectedParameter = parameterVM; });
        }

        /// <summary>
        /// Изменяет параметр.
        /// </summary>
        /// <returns>Асинхронная операция.</returns>
        private async Task EditParameter()
        {
            // The guard repeats the can-execute conditions for calls that bypass the command.
            if (SelectedParameter is null || SelectedParameter.IsInherited)
            {
                return;
            }

            var parametersData = Parameters.Select(item => item.ToParameter()).ToList();
            var originalParameter = SelectedParameter.ToParameter();
            // The dialog edits a clone, so cancelling leaves the view model's own data untouched.
            var dlg = new ParameterEditDialog(parametersData, originalParameter.Clone())
            {
                Title = Resources.EditParameterTitle
            };

            HtmlHelpProvider.SetTopic(dlg, "ce_edit_param_calk");

            if (!await dlg.ShowDialog<bool>(Application.Current.GetActiveWindow()))
            {
                return;
            }

            // Отложенное изменение, чтобы исключить тормоза.
            Dispatcher.UIThread.Post(() => { SelectedParameter.ApplyParameterData(dlg.Parameter); });
            // The lambdas read SelectedParameter when they run. The second re-finds the item by Id
            // because applying new data can change its sort position.
            Dispatcher.UIThread.Post(() => { SelectedParameter = Parameters.FirstOrDefault(item => item.Id == dlg.Parameter.Id); });
        }

        /// <summary>
        /// Удаляет параметр.
        /// </summary>
        /// <returns>Асинхронная операция.</returns>
        private async Task RemoveParameter()
        {
            if (SelectedParameter is null || SelectedParameter.IsInherited)
            {
                return;
            }

            // Id and designation are captured before the confirmation dialog, which is awaited.
            var paramId = SelectedParameter.Id;
            var paramDesignation = SelectedParameter.Designation;

            StringBuilder usedIn = new StringBuilder();
            foreach (var parameter in Parameters)
            {
                // Collects this calculation's other non-inherited expression parameters whose
                // expression contains the designation as a whole word. Example: designation L
                // matches "L*2" but not "L1", because \b requires a word boundary on both sides.
                // Inherited parameters are not scanned.
                if (!parameter.IsInherited && parameter.ValueSourceType == ValueSourceType.Expression && parameter.Id != paramId &&
                    Regex.IsMatch((parameter.ToParameter().ValueSource as ExpressionValueSourceDto).Expression, @"\b" + paramDesignation + @"\b"))
                {
                    // Builds a quoted, comma-separated list. Example: names A and B give "A", "B"
                    // with each name in double quotes.
                    usedIn.Append(usedIn.Length == 0 ? "\"" : ", \"");
                    usedIn.Append(parameter.Name + "\"");
                }
            }

            string usedInText = usedIn.Length == 0 ? string.Empty : string.Format(Resources.ParameterUsedIn_AnotherParameters, usedIn.ToString());

            // The fourth text is empty only for a final calculation with no references found. A
            // calculation group, or any parameter referenced elsewhere, always shows the warning.
            var answer = await MessageDialog.ShowAsync(Application.Current.GetActiveWindow(),
                Resources.CalculationsEditor,
                string.Format(Resources.RemoveCalcParameterQuestion, SelectedParameter.Name), usedInText,
                (_DataSource?.IsFinal ?? false) && usedInText == String.Empty ? String.Empty : Resources.DeletingParameterCanCauseErrors,
                MessageDialogButton.OkCancel, MessageDialogResult.Cancel, MessageDialogIcon.Question);
            // None, the result of closing the dialog, is treated like Cancel.
            if (answer == MessageDialogResult.Cancel || answer == MessageDialogResult.None)
            {
                return;
            }

            // The delete runs on the thread pool, and the continuation runs on the captured
            // synchronization context. Awaiting the ContinueWith task means the method completes
            // only after the list has been updated.
            await Task.Run(async () =>
            {
                try
                {
                    // The continuation only checks IsFaulted. An exception caught inside this
                    // block is shown and rethrown, so the parameter stays in the list.
                    await _Context.Directory.Parameters.DeleteAsync(SelectedParameter.ToParameter().Id);
                }
                catch (Exception ex)
                {
                    _Logger.Error(ex, "Не удалось удалить параметр {Name}", SelectedParameter.Name);
                    await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex);
                    throw;
                }
            })
            .ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    return;
                }

                // The selection keeps the same row position after removal. Example: with five
                // items, removing index 4 leaves Count 4 equal to prevIndex, so the last item is
                // selected. Removing index 2 leaves Count 4 greater than 2, so Parameters[2], the
                // former next item, is selected.
                var prevIndex = Parameters.IndexOf(SelectedParameter);
                Parameters.Remove(SelectedParameter);
                if (!Parameters.Any())
                {
                    SelectedParameter = null;
                }
                else if (prevIndex == 0 && Parameters.Any())
                {
                    SelectedParameter = Parameters.FirstOrDefault();
                }
                else if (Parameters.Count == prevIndex)
                {
                    SelectedParameter = Parameters.LastOrDefault();
                }
                else if (Parameters.Count > prevIndex)
                {
                    SelectedParameter = Parameters[prevIndex];
                }
                else
                {
                    SelectedParameter = null;
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Возвращает признак, указывающий, можно ли переместить выбранный параметр вниз.
        /// </summary>
        private bool CanMoveParameterDown()
        {
            if (State != ViewModelState.Normal)
            {
                return false;
            }

            if (_DataSource == null ||
                SelectedParameter == null ||
                SelectedParameter.IsInherited)
            {
                return false;
            }

            // Order steps are compared only among non-inherited parameters of the same
            // ValueSourceType, so each source type forms its own sequence. Moving down is possible
            // when any of them has a larger step.
            return Parameters.Count(p => p.ValueSourceType == SelectedParameter.ValueSourceType && !p.IsInherited && p.OrderStep > SelectedParameter.OrderStep) > 0;
        }

        /// <summary>
        /// Перемещает параметр вниз.
        /// </summary>
        private async Task MoveParameterDown()
        {
            if (_DataSource == null ||
                SelectedParameter == null ||
                SelectedParameter.IsInherited)
            {
                return;
            }

            // Takes the nearest neighbour below: the smallest OrderStep greater than the selected
            // one. Example: same-type steps 1, 3 and 4 with 1 selected give the parameter with
            // step 3.
            var parameter = Parameters
                .Where(p => p.ValueSourceType == SelectedParameter.ValueSourceType && !p.IsInherited && p.OrderStep > SelectedParameter.OrderStep)
                .OrderBy(p => p.OrderStep)
                .FirstOrDefault();
            if (parameter == null)
            {
                return;
            }

            await SwapSelectedParameter(parameter);
        }

        /// <summary>
        /// Возвращает признак, указывающий, можно ли переместить выбранный параметр вверх.
        /// </summary>
        private bool CanMoveParameterUp()
        {
            if (State != ViewModelState.Normal)
            {
                return false;
            }

            if (_DataSource == null ||
                SelectedParameter == null ||
                SelectedParameter.IsInherited)
            {
                return false;
            }

            return Parameters.Count(p => p.ValueSourceType == SelectedParameter.ValueSourceType && !p.IsInherited && p.OrderStep < SelectedParameter.OrderStep) > 0;
        }

        /// <summary>
        /// Перемещает параметр вверх.
        /// </summary>
        private async Task MoveParameterUp()
        {
            if (_DataSource == null ||
                SelectedParameter == null ||
                SelectedParameter.IsInherited)
            {
                return;
            }

            // A selected OrderStep of 0 or 1 returns here before any lookup, even when the
            // can-execute check found a same-type parameter with a smaller step.
            if (SelectedParameter.OrderStep < 2)
            {
                return;
            }

            // Takes the nearest neighbour above: the largest OrderStep smaller than the selected
            // one.
            var parameter = Parameters
                .Where(p => p.ValueSourceType == SelectedParameter.ValueSourceType && !p.IsInherited && p.OrderStep < SelectedParameter.OrderStep)
                .OrderByDescending(p => p.OrderStep)
                .FirstOrDefault();
            if (parameter == null)
            {
                return;
            }

            await SwapSelectedParameter(parameter);
        }

        /// <summary>
        /// Перемещает выбранный параметр в начало.
        /// </summary>
        private async Task MoveParameterFirst()
        {
            if (_DataSource == null ||
                SelectedParameter == null ||
                SelectedParameter.IsInherited)
            {
                return;
            }

            // Сохраняем количество параметров до целевого параметра, т.к. оно будет изменяться в процессе выполнения метода
            var previousParametersCount = Parameters.Count(item => item.ValueSourceType == SelectedParameter.ValueSourceType && !item.IsInherited && item.OrderStep < SelectedParameter.OrderStep);

            // Each pass swaps the selection with its nearest predecessor, so it climbs one place
            // per server call. Example: same-type steps 1, 2 and 3 with 3 selected give a count of
            // 2. The first swap puts the selection at step 2, and the second puts it at step 1.
            for (int index = 0; index < previousParametersCount; index++)
            {
                // The query is re-run on every pass because each swap has just exchanged the
                // OrderStep values of both items.
                var parameter = Parameters
                   .Where(item => item.ValueSourceType == SelectedParameter.ValueSourceType && !item.IsInherited && item.OrderStep < SelectedParameter.OrderStep)
                   .OrderByDescending(item => item.OrderStep)
                   .FirstOrDefault();
                if (parameter == null)
                {
                    return;
                }

                // A failed swap does not stop the loop. The next pass finds the same neighbour
                // again, and the loop ends after the counted number of passes.
                await SwapSelectedParameter(parameter);
            }
        }

        /// <summary>
        /// Перемещает выбранный параметр в конец.
        /// </summary>
        private async Task MoveParameterLast()
        {
            if (_DataSource == null ||
                SelectedParameter == null ||
                SelectedParameter.IsInherited)
            {
                return;
            }

            // Сохраняем количество параметров до целевого параметра, т.к. оно будет изменяться в процессе выполнения метода
            var nextParametersCount = Parameters.Count(item => item.ValueSourceType == SelectedParameter.ValueSourceType && !item.IsInherited && item.OrderStep > SelectedParameter.OrderStep);
            
            // This mirrors MoveParameterFirst: one swap with the nearest successor per pass, so k
            // following parameters mean k SwapAsync calls.
            for (int index = 0; index < nextParametersCount; index++)
            {
                var parameter = Parameters
                    .Where(item => item.ValueSourceType == SelectedParameter.ValueSourceType && !item.IsInherited && item.OrderStep > SelectedParameter.OrderStep)
                    .OrderBy(item => item.OrderStep)
                    .FirstOrDefault();
                if (parameter == null)
                {
                    return;
                }

                await SwapSelectedParameter(parameter);
            }
        }

        /// <summary>
        /// Меняет выбранные параметры местами.
        /// </summary>
        /// <param name="targetParameter">Параметр, с которым меняется выбранный.</param>
        private async Task SwapSelectedParameter(CalculationParameterViewModel targetParameter)
        {
            if (_DataSource == null ||
                SelectedParameter == null ||
                SelectedParameter.IsInherited)
            {
                return;
            }

            // The step and both DTOs are captured before the server call. The local step values
            // change only after the swap succeeds.
            int selectedParameterOrderStep = SelectedParameter.OrderStep;
            var selectedParameterDto = SelectedParameter.ToParameter();
            var affectedParameterDto = targetParameter.ToParameter();

            await Task.Run(async () =>
            {
                try
                {
                    // The server swaps the two parameters by Id. On failure the exception is
                    // logged, shown and rethrown, so the continuation sees IsFaulted and both
                    // items keep their old steps.
                    await _Context.Directory.Parameters.SwapAsync(SelectedParameter.Id, targetParameter.Id);
                }
                catch (Exception ex)
                {
                    _Logger.Error(ex, "Не удалось переместить параметр {Name}", SelectedParameter.Name);
                    await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex);
                    throw;
                }
            })
            .ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    return;
                }

                // Exchanges the steps locally. Example: selected step 2 and target step 5 leave
                // the selected item at 5 and the target at 2.
                selectedParameterDto.OrderStep = targetParameter.OrderStep;
                affectedParameterDto.OrderStep = selectedParameterOrderStep;

                SelectedParameter.ApplyParameterData(selectedParameterDto);
                targetParameter.ApplyParameterData(affectedParameterDto);

                // The selection is re-found by Id, since the applied step can move the item within
                // the sorted collection.
                SelectedParameter = Parameters.FirstOrDefault(item => item.Id == selectedParameterDto.Id);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Копирует параметр.
        /// </summary>
        private void CopyParameter()
        {
            // The clipboard keeps this view model and puts the paste mode in copy state. The
            // command refresh lets Paste, whose check reads the clipboard, become enabled.
            ClipboardManager.Copy(SelectedParameter);
            UpdateCommands();
        }

        /// <summary>
        /// Вырезает параметр.
        /// </summary>
        private async Task CutParameter()
        {
            if (_DataSource == null || SelectedParameter is null)
            {
                return;
            }

            var paramId = SelectedParameter.Id;
            var paramDesignation = SelectedParameter.Designation;

            StringBuilder usedIn = new StringBuilder();
            // This is the same whole-word reference scan as in RemoveParameter.
            foreach (var parameter in Parameters)
            {
                if (!parameter.IsInherited && parameter.ValueSourceType == ValueSourceType.Expression && parameter.Id != paramId &&
                    Regex.IsMatch((parameter.ToParameter().ValueSource as ExpressionValueSourceDto).Expression, @"\b" + paramDesignation + @"\b"))
                {
                    usedIn.Append(usedIn.Length == 0 ? "\"" : ", \"");
                    usedIn.Append(parameter.Name + "\"");
                }
            }

            string usedInText = usedIn.Length == 0 ? string.Empty : string.Format(Resources.ParameterUsedIn_AnotherParameters, usedIn.ToString());

            // Confirmation is asked only for a calculation group or when references were found.
            // Example: a final calculation whose parameter no expression mentions is cut without a
            // prompt.
            if (!_DataSource.IsFinal || usedInText != string.Empty)
            {
                var answer = await MessageDialog.ShowAsync(Application.Current.GetActiveWindow(),
                    Resources.CalculationsEditor,
                    string.Format(Resources.MoveCalcParameterQuestion, SelectedParameter.Name), usedInText,
                    Resources.MovingParameterCanCauseErrors, MessageDialogButton.OkCancel, MessageDialogResult.Cancel, MessageDialogIcon.Question);
                if (answer == MessageDialogResult.Cancel || answer == MessageDialogResult.None)
                {
                    return;
                }
            }

            // Cut only marks the parameter for a move. Nothing is deleted until a Move-mode paste
            // deletes the source.
            ClipboardManager.Cut(SelectedParameter);
            UpdateCommands();
        }

        /// <summary>
        /// Вставляет параметр.
        /// </summary>
        private async Task PasteParameter()
        {
            if (_DataSource == null)
            {
                return;
            }

            var pastingParam = ClipboardManager.StoredObject as CalculationParameterViewModel;

            if (pastingParam == null)
            {
                return;
            }

            // The new DTO belongs to this calculation and copies name, value type, value source,
            // description and visibility. Designation, Id and OrderStep are not set here.
            var newParam = new ParameterDto
            {
                CalculationId = _DataSource.Id,
                Name = pastingParam.Name,
                ValueType = pastingParam.ValueType,
                ValueSource = pastingParam.ToParameter().ValueSource,
                Description = pastingParam.Description,
                IsVisible = pastingParam.IsVisible
            };

            var parametersData = Parameters.Select(item => item.ToParameter()).ToList();
            var existingDesignations = Parameters.Select(item => item.Designation).ToList() ?? new List<string>();
            // Designations are compared case-insensitively with the invariant culture. Example:
            // "Len" and "LEN" count as a clash.
            bool paramWithSameDesignationExists = existingDesignations.Any(item => item.Equals(pastingParam.Designation, StringComparison.InvariantCultureIgnoreCase));
            bool isParameterMoveInChildren = false;
            CalculationParameterViewModel existingInheritedParameter = null;
            // On a move with a clash, the code looks for the cut parameter itself in this list by
            // its Id. A Move cannot be pasted into its own calculation, so a match is a parameter
            // loaded through WithInherited, and that case skips the dialog.
            if (paramWithSameDesignationExists && ClipboardManager.PasteMode == ClipboardPasteMode.Move)
            {
                existingInheritedParameter = Parameters.FirstOrDefault(item => item.Id == pastingParam.Id);
                isParameterMoveInChildren = existingInheritedParameter != null;
            }

            if (paramWithSameDesignationExists && !isParameterMoveInChildren)
            {
                // A real clash opens the edit dialog on a clone, where the user supplies a
                // designation. The title depends on whether this is a copy or a move.
                var title = ClipboardManager.PasteMode == ClipboardPasteMode.Copy
                    ? Resources.CopyParameterTitle
                    : Resources.MoveParameterTitle;
                var dlg = new ParameterEditDialog(parametersData, newParam.Clone())
                {
                    Title = title
                };

                HtmlHelpProvider.SetTopic(dlg, "ce_add_and_edit_calc_main_param");

                if (!await dlg.ShowDialog<bool>(Application.Current.GetActiveWindow()))
                {
                    return;
                }

                // The added item comes from the dialog's Parameter. The move step below then
                // deletes the source, if this is a move.
                var parameterVM = new CalculationParameterViewModel(dlg.Parameter, _DataSource, _Context);

                Dispatcher.UIThread.Post(() => { Parameters.Add(parameterVM); });
                Dispatcher.UIThread.Post(() => { SelectedParameter = parameterVM; });
            }
            else
            {
                // Without a clash, or when moving a parameter that this list shows as inherited,
                // the original designation is kept and the parameter is saved directly without a
                // dialog.
                newParam.Designation = pastingParam.Designation;

                var parameter = new ParameterViewModel(newParam, parametersData, _Context);
                // The save runs on the thread pool. The continuation adds the item only when the
                // task did not fault and SaveAsync returned true.
                await Task.Run(async () =>
                {
                    return await parameter.SaveAsync();
                })
                .ContinueWith(task =>
                {
                    if (task.IsFaulted || !task.Result)
                    {
                        return;
                    }

                    var parameterVM = new CalculationParameterViewModel(newParam, _DataSource, _Context);
                    Dispatcher.UIThread.Post(() => { Parameters.Add(parameterVM); });
                    Dispatcher.UIThread.Post(() => { SelectedParameter = parameterVM; });
                }, TaskScheduler.FromCurrentSynchronizationContext());

                // A copy that was not created leaves the source where it is.
                if (newParam.Id == Guid.Empty)
                {
                    return;
                }
            }

            // A move is a create followed by deleting the source. This step runs only after the
            // create path above has made the copy; a cancelled dialog or a failed save returns
            // early.
            if (ClipboardManager.PasteMode == ClipboardPasteMode.Move)
            {
                // The source is deleted by the pasted item's Id. If this fails, the new copy
                // stays, and the clipboard keeps its content because the continuation returns
                // before Clear.
                await Task.Run(async () =>
                {
                    try
                    {
                        await _Context.Directory.Parameters.DeleteAsync(pastingParam.ToParameter().Id);
                    }
                    catch (Exception ex)
                    {
                        _Logger.Error(ex, "Не удалось удалить параметр {Name}", pastingParam.Name);
                        await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex);
                        throw;
                    }
                })
                .ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        return;
                    }

                    // Only when the source appears in this list is it removed locally.
                    if (isParameterMoveInChildren)
                    {
                        Parameters.Remove(existingInheritedParameter);
                    }

                    // The clipboard is cleared only after a successful move. A Copy is never
                    // cleared here, so it can be pasted repeatedly.
                    ClipboardManager.Clear();
                    UpdateCommands();
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }
    }
}
