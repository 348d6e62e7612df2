/*
 * Maintains the calculation tree of the editor: a sorted top-level collection of tree items, the
 * current selection, and the commands that add, edit, remove, copy, cut and paste entries.
 * InitializeAsync must run first, because it loads the top level from the calculations directory
 * and sets State to Normal, and every command's can-execute check requires that state. Add and
 * edit take their data from CalculationEditDialog. Remove and paste call the directory first and
 * change the tree collections only afterwards, through Dispatcher.UIThread.Post or continuations
 * on the captured synchronization context. Copy and cut put the selected item into
 * ClipboardManager, and both paste commands read its StoredObject and PasteMode.
 */
using System.Collections.Generic;
using System.Linq;
using Welletec.Avalonia;
using Welletec.Collections;
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Avalonia.Input;
using Avalonia.Threading;
using Welletec.Calculations.Web.DataModels;
using Welletec.Calculations.Web.Client;
using System.Threading;
using System.Net.Http;
using Avalonia;
using Welletec.Avalonia.Extensions;
using Welletec.Avalonia.Controls;
using Avalonia.Controls;
using Welletec.Avalonia.Dialogs;
using Serilog;

namespace Welletec.Calculations.UI
{
   internal class CalculationsTreeViewModel : StatefulViewModelBase
   {
      /// <summary>
      /// Parsed with Guid.Parse and compared against item ids to find the entry whose children form
      /// the visible top level; it is also the fallback parent id when pasting at the top level.
      /// </summary>
      private const string ROOT_CALCULATION_ID = "C18D260604414FEFA34F12B816B70245";

      private readonly ILogger _Logger;
      private readonly ExecutionContext _Context;

      private readonly RelayCommand _AddCalculationCommand;
      private readonly RelayCommand _AddCalculationGroupCommand;
      private readonly RelayCommand _AddRootCalculationCommand;
      private readonly RelayCommand _AddRootCalculationGroupCommand;
      private readonly RelayCommand _EditCalculationCommand;
      private readonly RelayCommand _RemoveCalculationCommand;
      private readonly RelayCommand _CopyCalculationCommand;
      private readonly RelayCommand _CutCalculationCommand;
      private readonly RelayCommand _PasteCalculationCommand;
      private readonly RelayCommand _PasteCalculationInRootCommand;
      
      /// <summary>
      /// Backing field for SelectedItem; the add and paste handlers read this field directly
      /// instead of going through the property.
      /// </summary>
      private CalculationsTreeItemViewModel _SelectedItem;
      /// <summary>
      /// Null until InitializeAsync finds a calculation with the root id, and it stays null if none
      /// exists; AddNewCalculation then falls back to a null ParentId.
      /// </summary>
      private CalculationDto _RootCalculationDto;
      
      public CalculationsTreeViewModel(ExecutionContext context)
      {
         _Logger = Log.ForContext<CalculationsTreeViewModel>();
         _Context = context;
         _RootCalculationDto = null;

         // Items is kept ordered by the given comparer, and Name is registered as a monitored
         // property of the collection.
         Items = new SortedObservableCollection<CalculationsTreeItemViewModel>(new CalculationsTreeItemViewModelComparer());
         Items.MonitoredParameters.Add(nameof(CalculationsTreeItemViewModel.Name));

         // With nothing selected, _SelectedItem?.IsFinal is null and null != true is true, so the
         // command stays enabled; AddCalculation then passes a null parent and creates the entry
         // at the top level.
         _AddCalculationCommand = CreateCommand(async param => { await AddCalculation(); }, param => State == ViewModelState.Normal && _SelectedItem?.IsFinal != true);
         _AddCalculationCommand.GestureKey = Key.N;
         _AddCalculationCommand.GestureModifier = KeyModifiers.Control;

         _AddCalculationGroupCommand = CreateCommand(async param => { await AddCalculationGroup(); }, param => State == ViewModelState.Normal && _SelectedItem?.IsFinal != true);
         _AddCalculationGroupCommand.GestureKey = Key.G;
         _AddCalculationGroupCommand.GestureModifier = KeyModifiers.Control;

         // The root variants ignore the selection, so they are enabled whenever State is Normal,
         // and Shift distinguishes their gestures from the child variants.
         _AddRootCalculationCommand = CreateCommand(async param => { await AddRootCalculation(); }, param => State == ViewModelState.Normal);
         _AddRootCalculationCommand.GestureKey = Key.N;
         _AddRootCalculationCommand.GestureModifier = KeyModifiers.Control | KeyModifiers.Shift;

         _AddRootCalculationGroupCommand = CreateCommand(async param => { await AddRootCalculationGroup(); }, param => State == ViewModelState.Normal);
         _AddRootCalculationGroupCommand.GestureKey = Key.G;
         _AddRootCalculationGroupCommand.GestureModifier = KeyModifiers.Control | KeyModifiers.Shift;

         _EditCalculationCommand = CreateCommand(async param => { await EditCalculation(); }, param => State == ViewModelState.Normal && SelectedItem != null);
         _EditCalculationCommand.GestureKey = Key.F3;
         _EditCalculationCommand.GestureModifier = KeyModifiers.None;

         _RemoveCalculationCommand = CreateCommand(async param => { await RemoveCalculation(); }, param => State == ViewModelState.Normal && SelectedItem != null);
         _RemoveCalculationCommand.GestureKey = Key.Delete;
         _RemoveCalculationCommand.GestureModifier = KeyModifiers.None;

         _CopyCalculationCommand = CreateCommand(param => { CopyCalculation(); }, param => State == ViewModelState.Normal && SelectedItem != null);
         _CopyCalculationCommand.GestureKey = Key.C;
         _CopyCalculationCommand.GestureModifier = KeyModifiers.Control;

         _CutCalculationCommand = CreateCommand(param => { CutCalculation(); }, param => State == ViewModelState.Normal && SelectedItem != null);
         _CutCalculationCommand.GestureKey = Key.X;
         _CutCalculationCommand.GestureModifier = KeyModifiers.Control;

         // CanExecute is re-evaluated through UpdateCommands, which runs on selection changes and
         // after copy, cut and a completed move.
         _PasteCalculationCommand = CreateCommand(async param => { await PasteCalculation(); }, param => CanPasteCalculation());
         _PasteCalculationCommand.GestureKey = Key.V;
         _PasteCalculationCommand.GestureModifier = KeyModifiers.Control;

         // In Copy mode a top-level paste is always allowed. In Move mode it is allowed only when
         // the stored item has a parent, because moving an item that is already at the top level
         // back there would change nothing.
         _PasteCalculationInRootCommand = CreateCommand(async param => { await PasteCalculationInRoot(); }, param => State == ViewModelState.Normal && ClipboardManager.StoredObject is CalculationsTreeItemViewModel && (ClipboardManager.PasteMode == ClipboardPasteMode.Copy || (ClipboardManager.StoredObject as CalculationsTreeItemViewModel).ParentItem != null));
         _PasteCalculationInRootCommand.GestureKey = Key.V;
         _PasteCalculationInRootCommand.GestureModifier = KeyModifiers.Control | KeyModifiers.Shift;
      }

      public SortedObservableCollection<CalculationsTreeItemViewModel> Items { get; }

      /// <summary>
      /// Combines both paste commands so the view can show a single paste option; it is re-raised
      /// whenever the selection or the clipboard contents change.
      /// </summary>
      public bool IsCanPasteCalculation => _PasteCalculationCommand.CanExecute(this) || _PasteCalculationInRootCommand.CanExecute(this);

      public CalculationsTreeItemViewModel SelectedItem
      {
         get => _SelectedItem;
         set
         {
            // Besides storing the value, selection changes re-evaluate every command's CanExecute,
            // since most of them depend on SelectedItem.
            SetFieldAndUpdateCommands(ref _SelectedItem, value, nameof(SelectedItem));
            // IsCanPasteCalculation is computed and has no backing field, so its change has to be
            // announced explicitly.
            OnPropertyChanged(nameof(IsCanPasteCalculation));
         }
      }

      public ICommand AddCalculationCommand => _AddCalculationCommand;
      
      public ICommand AddCalculationGroupCommand => _AddCalculationGroupCommand;
      
      public ICommand AddRootCalculationCommand => _AddRootCalculationCommand;
      
      public ICommand AddRootCalculationGroupCommand => _AddRootCalculationGroupCommand;
      
      public ICommand EditCalculationCommand =>_EditCalculationCommand;
      
      public ICommand RemoveCalculationCommand => _RemoveCalculationCommand;

      public ICommand CopyCalculationCommand =>_CopyCalculationCommand;
      
      public ICommand CutCalculationCommand => _CutCalculationCommand;

      public ICommand PasteCalculationCommand => _PasteCalculationCommand;

      public ICommand PasteCalculationInRootCommand => _PasteCalculationInRootCommand;

      /// <summary>
      /// Clears the selection and the items first, so a repeated call rebuilds the tree from
      /// scratch. While the call is in progress, State is Initializing and all commands are
      /// disabled.
      /// </summary>
      public async Task InitializeAsync(CancellationToken cancellationToken)
      {
         SelectedItem = null;
         Items.Clear();

         State = ViewModelState.Initializing;
         
         try
         {
            // The first request has no filter. Its result is used directly as the top level only
            // when it contains no entry with the root id.
            var calculations = await _Context.Directory.Calculations.GetMultipleAsync(new CalculationsRequestDto(), cancellationToken);
            _RootCalculationDto = calculations.FirstOrDefault(item => item.Id == Guid.Parse(ROOT_CALCULATION_ID));
            
            if (_RootCalculationDto != null)
            {
               // When the root exists, the list is replaced by the root's direct children,
               // requested with WithPath set, so the root itself is never shown as an item.
               calculations = await _Context.Directory.Calculations.GetMultipleAsync(new CalculationsRequestDto() { ParentId = _RootCalculationDto.Id, WithPath = true }, cancellationToken);
            }

            foreach (var calculationDto in calculations)
            {
               // Every top-level item is created with a null parent. Other code relies on
               // ParentItem == null to mean that an item sits in Items rather than in a parent's
               // Items.
               Items.Add(new CalculationsTreeItemViewModel(calculationDto, null, _Context, calculationDto.IsFinal));
            }

            // Selects the first item in comparer order, so commands that need a selection are
            // enabled right after loading.
            if (Items.Count > 0)
               SelectedItem = Items.FirstOrDefault();
            
            State = ViewModelState.Normal;
         }
         catch (Exception ex)
         {
            // Any failure, including an OperationCanceledException from the token, ends here. The
            // exception is logged, not rethrown, and the tree stays empty in the Error state.
            State = ViewModelState.Error;
            _Logger.Error(ex, "Не удалось инициализировать дерево расчётов");
         }
      }

      private async Task AddCalculation()
      {
         await AddNewCalculation(_SelectedItem, true);
      }

      private async Task AddCalculationGroup()
      {
         await AddNewCalculation(_SelectedItem, false);
      }

      private async Task AddRootCalculation()
      {
         await AddNewCalculation(null, true);
      }

      private async Task AddRootCalculationGroup()
      {
         await AddNewCalculation(null, false);
      }

      /// <summary>
      /// Renames or changes the selected entry in place. Nothing is sent to the directory here; the
      /// confirmed data goes to the item through ApplyCalculationData.
      /// </summary>
      private async Task EditCalculation()
      {
         if (SelectedItem == null)
            return;

         // The names of the selected item's siblings, excluding the item itself, go to the dialog,
         // so keeping its current name does not count as a clash. For a top-level item the
         // siblings are Items.
         var existingNames = (_SelectedItem?.ParentItem == null ? Items.ToList() : _SelectedItem.ParentItem.Items.ToList()).Where(item => item.Id != SelectedItem.Id).Select(item => item.Name).ToList();
         var dlg = new CalculationEditDialog(existingNames)
         {
            Title = Resources.EditCalculationOrGroupTitle,
            Calculation = SelectedItem.ToCalculation().Clone()
         };
         HtmlHelpProvider.SetTopic(dlg, "ce_edit_calc_main_param");

         if (!await dlg.ShowDialog<bool>(Application.Current.GetActiveWindow()))
            return;

         // Applying the data is queued on the UI thread and uses SelectedItem at the time the
         // queued call runs.
         Dispatcher.UIThread.Post(() =>
         {
            SelectedItem.ApplyCalculationData(dlg.Calculation);
         });
      }

      private async Task RemoveCalculation()
      {
         if (SelectedItem == null)
            return;

         // The confirmation text depends on whether the item is a single calculation or a group;
         // both formats take the item name.
         var question = SelectedItem.IsFinal ? string.Format(Resources.RemoveCalculationQuestion, SelectedItem.Name) : string.Format(Resources.RemoveCalculationsGroupQuestion, SelectedItem.Name);

         var result = await MessageDialog.ShowAsync(Application.Current.GetActiveWindow(), Resources.CalculationsEditor, question, string.Empty, string.Empty, MessageDialogButton.YesNo, MessageDialogResult.Yes, MessageDialogIcon.Question);

         // Only No and None cancel the removal. Any other result, including Yes, continues.
         if (result == MessageDialogResult.No || result == MessageDialogResult.None)
            return;

         await Task.Run(async () =>
         {
            try
            {
               await _Context.Directory.Calculations.DeleteAsync(SelectedItem.ToCalculation().Id, default);
            }
            catch (Exception ex)
            {
               _Logger.Error(ex, "Не удалось удалить {CalculationType} {CalculationName}", SelectedItem.IsFinal ? "расчёт" : "группу расчётов", SelectedItem.Name);
               await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex);
               throw;
            }
         }).ContinueWith(task =>
         {
            // A failed delete is shown and rethrown inside the task, so the item stays in the tree.
            if(task.IsFaulted)
               return;

            // This continuation runs on the captured synchronization context, so the tree is
            // edited on the same context that started the removal.
            var parentItem = SelectedItem.ParentItem;
            var parentCollection = parentItem != null ? parentItem.Items : Items;
            // The index is read before removal so that a neighbour can be chosen afterwards.
            // Because the collection is sorted, the index reflects comparer order.
            var itemIndex = parentCollection.IndexOf(SelectedItem);
            parentCollection.Remove(SelectedItem);
            // If the removed item was the only child, the selection moves up to its parent, or to
            // null at the top level.
            if (!parentCollection.Any())
            {
               SelectedItem = parentItem;
            }
            else
            {
               // Example: removing index 2 of 5 leaves Count 4, so index 2, the former next
               // sibling, is selected. Removing index 4 of 5 leaves Count 4, equal to the index,
               // so the new last item, [^1], is selected.
               if (itemIndex == 0) SelectedItem = parentCollection[0];
               else if(itemIndex == parentCollection.Count) SelectedItem = parentCollection[^1];
               else if (itemIndex < parentCollection.Count) SelectedItem = parentCollection[itemIndex];
               else SelectedItem = parentItem;
            }
         }, TaskScheduler.FromCurrentSynchronizationContext());
      }

      /// <summary>
      /// Shared by the four add commands. A null parent means the top level, and isFinal separates
      /// a calculation from a group. The new entry comes only from the dialog result, and no
      /// directory call creates it here.
      /// </summary>
      private async Task AddNewCalculation(CalculationsTreeItemViewModel parentItem, bool isFinal)
      {
         var dlgTitle = string.Empty;
         if (parentItem != null)
         {
            dlgTitle = isFinal ? Resources.CreateCalculationTitle : Resources.CreateGroupTitle;
         }
         else
         {
            dlgTitle = isFinal ? Resources.CreateHeadCalculationTitle : Resources.CreateHeadGroupTitle;
         }

         List<string> existingNames;
         if (parentItem != null)
         {
            // A dummy child marks a parent whose children are not loaded into Items. In that case
            // the sibling names are fetched from the directory instead of being read from the
            // tree.
            if (parentItem.Items.Any(treeItem => treeItem.IsDummy))
            {
               try
               {
                  var children = await _Context.Directory.Calculations.GetMultipleAsync(new CalculationsRequestDto() { ParentId = parentItem.Id, WithPath = false });
                  existingNames = children?.ToList()?.Select(item => item.Name)?.ToList() ?? new List<string>();
               }
               catch (Exception ex)
               {
                  var errMessageText = "Не удалось получить список дочерних расчётов для " + parentItem.Name + ".";
                  _Logger.Error(ex, errMessageText);
                  await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex);
                  // If the names cannot be loaded, the error is logged and shown, and the method
                  // returns without opening the dialog.
                  return;
               }
            }
            else
            {
               existingNames = parentItem.Items?.ToList().Select(item => item.Name)?.ToList() ?? new List<string>();
            }
         }
         else
         {
            existingNames = Items?.ToList().Select(item => item.Name)?.ToList() ?? new List<string>();
         }

         // A top-level entry gets the root's id as ParentId, or null when InitializeAsync found no
         // root.
         var dlg = new CalculationEditDialog(existingNames) { Title = dlgTitle, Calculation = new CalculationDto() { ParentId = parentItem?.ToCalculation().Id ?? _RootCalculationDto?.Id, IsFinal = isFinal } };
         HtmlHelpProvider.SetTopic(dlg, "ce_add_calc_main");
         if (!await dlg.ShowDialog<bool>(Application.Current.GetActiveWindow()))
            return;

         // Built from the dialog's Calculation object. The parent is passed so that ParentItem
         // links the new item into the tree.
         var item = new CalculationsTreeItemViewModel(dlg.Calculation, parentItem, _Context, true);
         if (parentItem == null)
         {
            Dispatcher.UIThread.Post(() =>
            {
               Items.Add(item);
               SelectedItem = Items.FirstOrDefault(treeItem => treeItem.Id == item.Id);
            });
         }
         else
         {
            // An expanded parent already shows its loaded children, so the item is added and
            // selected directly.
            if (parentItem.IsExpanded)
            {
               Dispatcher.UIThread.Post(() =>
               {
                  parentItem.Items.Add(item);
                  SelectedItem = parentItem.Items.FirstOrDefault(treeItem => treeItem.Id == item.Id);
               });
            }
            else
            {
               // A collapsed parent without a dummy child has its children loaded but hidden; the
               // new item is added before the parent is expanded.
               if (!parentItem.Items.Any(treeItem => treeItem.IsDummy))
               {
                  Dispatcher.UIThread.Post(() =>
                  {
                     parentItem.Items.Add(item);
                     SelectedItem = parentItem.Items.FirstOrDefault(treeItem => treeItem.Id == item.Id);
                  });
               }
               // This post is queued after the add above, so on the UI thread the parent expands
               // and then selects the new item by Id. When a dummy child was present, the
               // selection finds the item only if the parent's Items contain it after expansion;
               // otherwise FirstOrDefault yields null.
               Dispatcher.UIThread.Post(() =>
               {
                  parentItem.IsExpanded = true;
                  SelectedItem = parentItem.Items.FirstOrDefault(treeItem => treeItem.Id == item.Id);
               });
            }
         }
      }

      /// <summary>
      /// Copy mode leaves the stored item in the clipboard after a paste, so one copy can be pasted
      /// several times.
      /// </summary>
      private void CopyCalculation()
      {
         ClipboardManager.Copy(SelectedItem);
         UpdateCommands();
         OnPropertyChanged(nameof(IsCanPasteCalculation));
      }

      /// <summary>
      /// Cut sets Move mode, which InsertCalculation completes by moving the entry and clearing the
      /// clipboard.
      /// </summary>
      private void CutCalculation()
      {
         ClipboardManager.Cut(SelectedItem);
         UpdateCommands();
         OnPropertyChanged(nameof(IsCanPasteCalculation));
      }

      /// <summary>
      /// Pasting into the selection requires a group as the target. Copy mode needs nothing more,
      /// and any other mode is refused.
      /// </summary>
      private bool CanPasteCalculation()
      {
         if (State != ViewModelState.Normal || SelectedItem == null || !(ClipboardManager.StoredObject is CalculationsTreeItemViewModel))
            return false;
         if (SelectedItem.IsFinal) return false;

         switch (ClipboardManager.PasteMode)
         {
            case ClipboardPasteMode.Copy:
               return true;
            case ClipboardPasteMode.Move:
            {
               // Move mode refuses the item itself and its current parent, since moving an item
               // there would change nothing.
               if (ClipboardManager.StoredObject == SelectedItem)
                  return false;
               if ((ClipboardManager.StoredObject as CalculationsTreeItemViewModel).ParentItem == SelectedItem)
                  return false;
               // Walks up from the target's parent: if the stored item is an ancestor of the
               // target, the move would put a group inside its own subtree. Example: after cutting
               // group A and selecting A/B/C, the walk reaches B and then A, and returns false.
               CalculationsTreeItemViewModel checkedItem = SelectedItem.ParentItem;
               while (checkedItem != null)
               {
                  if (checkedItem == ClipboardManager.StoredObject) return false;
                  checkedItem = checkedItem.ParentItem;
               }

               return true;
            }
            default:
               return false;
         }
      }

      private async Task PasteCalculation()
      {
         await InsertCalculation(_SelectedItem);
      }

      private async Task PasteCalculationInRoot()
      {
         await InsertCalculation(null);
      }

      /// <summary>
      /// Pastes the clipboard item under parentItem, or at the top level when parentItem is null.
      /// The directory performs the copy or move, and the tree is updated only when a new entry
      /// comes back.
      /// </summary>
      private async Task InsertCalculation(CalculationsTreeItemViewModel parentItem)

      {
         if (ClipboardManager.StoredObject is not CalculationsTreeItemViewModel pastingCalc)
            return;
         // The old parent is captured before the move, because after a move the item has to be
         // removed from where it was shown.
         var oldParentItem = pastingCalc.ParentItem;
         
         List<string> existingNames;
         if (parentItem != null)
         {
            if (parentItem.Items.Any(treeItem => treeItem.IsDummy))
            {
               try
               {
                  var children = await _Context.Directory.Calculations.GetMultipleAsync(new CalculationsRequestDto() { ParentId = parentItem.Id, WithPath = false });
                  existingNames = children?.ToList()?.Select(item => item.Name)?.ToList() ?? new List<string>();
               }
               catch (Exception ex)
               {
                  var errMessageText = "Не удалось получить список дочерних расчётов для " + parentItem.Name + ".";
                  _Logger.Error(ex, errMessageText);
                  await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex);
                  return;
               }
            }
            else
            {
               existingNames = parentItem.Items?.ToList().Select(item => item.Name)?.ToList() ?? new List<string>();
            }
         }
         else
         {
            existingNames = Items?.ToList().Select(item => item.Name)?.ToList() ?? new List<string>();
         }

         // The name clash check ignores case under the invariant culture, so a pasted "Calc"
         // clashes with an existing "calc".
         var isCalculationWithSameNameExists = existingNames.Any(item => item.Equals(pastingCalc.Name, StringComparison.InvariantCultureIgnoreCase));
         // Unlike AddNewCalculation, the top-level fallback here is always the parsed root id,
         // whether or not the root was loaded.
         var parentId = parentItem?.ToCalculation().Id ?? Guid.Parse(ROOT_CALCULATION_ID);
         CalculationDto newCalculation = null;

         // The copy or move runs on the thread pool. The continuation below runs on the captured
         // synchronization context, so the tree collections are only changed there. A server error
         // inside the switch is caught and shown without faulting the task, leaving no new entry.
         await Task.Run(async () =>
         {
            switch (ClipboardManager.PasteMode)
            {
               case ClipboardPasteMode.Copy:
               {
                  try
                  {
                     newCalculation = await _Context.Directory.Calculations.CopyAsync(pastingCalc.ToCalculation().Id, parentId);
                  }
                  catch (Exception ex)
                  {
                     _Logger.Error(ex, "Не удалось скопировать {CalculationType} {CalculationName}", pastingCalc.IsFinal ? "расчёт" : "группу расчётов", pastingCalc.Name);
                     await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex);
                  }
                  break;
               }
               case ClipboardPasteMode.Move:
               {
                  try
                  {
                     newCalculation = await _Context.Directory.Calculations.MoveAsync(pastingCalc.ToCalculation().Id, parentId);
                  }
                  catch (Exception ex)
                  {
                     _Logger.Error(ex, "Не удалось переместить {CalculationType} {CalculationName}", pastingCalc.IsFinal ? "расчёт" : "группу расчётов", pastingCalc.Name);
                     await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex);
                  }
                  break;
               }
            }
            // On a name clash the returned entry is renamed with a timestamp suffix and saved
            // through CalculationViewModel, so the new and existing names differ.
            if (isCalculationWithSameNameExists)
            {
               newCalculation.Name = pastingCalc.Name + " (" + DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentUICulture) + ")";
               // Names longer than 100 characters are trimmed by the overflow. Example: a
               // 90-character name with a 22-character suffix gives 112, so 12 characters are cut,
               // leaving 78. The suffix is then rebuilt from ToShortDateString and
               // ToLongTimeString, whose length can differ from the first suffix.
               if (newCalculation.Name.Length > 100)
                 newCalculation.Name = $"{pastingCalc.Name.Substring(0, pastingCalc.Name.Length - (newCalculation.Name.Length - 100))} ({DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()})";
               var savedCalc = new CalculationViewModel(newCalculation, existingNames, _Context);
               await savedCalc.SaveAsync();
            }
         }).ContinueWith(task =>
         {
            // A null newCalculation means the copy or move failed and was already reported inside
            // the task, so the tree is left as it was.
            if (task.IsFaulted || newCalculation == null)
               return;

            // The item for the tree is built from the entry the directory returned, not from the
            // clipboard item, so it carries the new entry's data and name.
            var item = new CalculationsTreeItemViewModel(newCalculation, parentItem, _Context, newCalculation.IsFinal);
            if (parentItem == null)
            {
               Dispatcher.UIThread.Post(() =>
               {
                  Items.Add(item);
               });
            }
            else
            {
               if (parentItem.IsExpanded)
               {
                  Dispatcher.UIThread.Post(() =>
                  {
                     parentItem.Items.Add(item);
                  });
               }
               else
               {
                  if (!parentItem.Items.Any(treeItem => treeItem.IsDummy))
                  {
                     Dispatcher.UIThread.Post(() =>
                     {
                        parentItem.Items.Add(item);
                     });
                  }
                  Dispatcher.UIThread.Post(() =>
                  {
                     parentItem.IsExpanded = true;
                  });
               }
            }

            // Unlike the adds above, which are queued with Post, this removal runs immediately in
            // the continuation, so the old entry disappears before the new one is inserted.
            if (ClipboardManager.PasteMode == ClipboardPasteMode.Move)
            {
               if (oldParentItem == null)
               {
                  Items.Remove(pastingCalc);
               }
               else
               {
                  // A collapsed old parent is not shown, so the item is removed from its Items
                  // only when that parent is expanded.
                  if (oldParentItem.IsExpanded)
                     oldParentItem.Items.Remove(pastingCalc);
               }
               // Clearing after a move stops the same item from being moved twice, and
               // UpdateCommands disables both paste commands accordingly.
               ClipboardManager.Clear();
               UpdateCommands();
            }
         }, TaskScheduler.FromCurrentSynchronizationContext());
      }
   }
}
