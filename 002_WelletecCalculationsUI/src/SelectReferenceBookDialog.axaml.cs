using System;
using System.Threading.Tasks;
using Welletec.Avalonia.Controls;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Serilog;

namespace Welletec.Calculations.UI;

/// <summary>
/// Диалог выбора справочника.
/// </summary>
internal partial class SelectReferenceBookDialog : CustomDialog
{
   #region Fields

   private ReferenceBookListViewModel? _ReferenceBookListViewModel;
   private readonly ILogger _Logger = Log.ForContext<SelectReferenceBookDialog>();

   #endregion


   #region Constructors

   /// <summary>
   /// Создаёт экземпляр класса <see cref="SelectReferenceBookDialog"/>.
   /// </summary>
   public SelectReferenceBookDialog()
   {
      InitializeComponent();
      Loaded += OnLoaded;
   }

   #endregion


   #region Properties

   /// <summary>
   /// Выбранный справочник.
   /// </summary>
   public ReferenceBookListItemViewModel? ReferenceBook { get; private set; }
   /// <summary>
   /// Путь, по которому расположен выбранный справочник.
   /// </summary>
   public string? ReferenceBookLocation { get; private set; }

   #endregion


   #region Methods

   /// <inheritdoc />
   protected override bool OnOk()
   {
      if(_ReferenceBookListViewModel?.SelectedItem == null) return false;
      ReferenceBook = _ReferenceBookListViewModel.SelectedItem;
      // The continuation runs on the UI context so Close and the property write happen on the UI
      // thread. On a fault (logged and shown) or a null location the dialog stays open, but
      // ReferenceBook is already set.
      _ = Task.Run(async () => await _ReferenceBookListViewModel.GetSelectedItemLocationAsync()).ContinueWith(task =>
      {
         if(task.IsFaulted)
         {
            _Logger.Error(task.Exception, "Не удалось получить расположение справочника.");
            _ = MessageDialog.ShowException(Application.Current.GetActiveWindow(), UI.Resources.CalculationsEditor, task.Exception!.GetBaseException());
            return;
         }
         if(task.Result == null) return;
         ReferenceBookLocation = task.Result;
         Close(true);
      }, TaskScheduler.FromCurrentSynchronizationContext());
      // Returning false keeps the dialog open; it closes only from the continuation once a
      // location arrives.
      return false;
   }


   private async void OnLoaded(object? sender, RoutedEventArgs e)
   {
      // Unsubscribe first so initialization runs only once even if Loaded fires again.
      Loaded -= OnLoaded;
      await InitializeAsync();
   }


   private async Task InitializeAsync()
   {
      // Without an ExecutionContext resource the view model stays null, so OnOk never accepts.
      if(this.TryFindResource(typeof(ExecutionContext), null, out var resource) != true || resource is not ExecutionContext context) return;
      _ReferenceBookListViewModel = new ReferenceBookListViewModel(context);
      DataContext = _ReferenceBookListViewModel;
      // The list border shows only when State is Normal, so it stays hidden while loading.
      _RootBorder.Bind(IsVisibleProperty, new Binding(nameof(ReferenceBookListViewModel.State)) { Converter = new EnumToBoolConverter(), ConverterParameter = nameof(ViewModelState.Normal) });
      try
      {
         await _ReferenceBookListViewModel.InitializeAsync(CancellationToken.None);
      }
      catch(Exception ex)
      {
         _Logger.Error(ex, "Не удалось получить список справочников.");
         await MessageDialog.ShowException(Application.Current.GetActiveWindow(), UI.Resources.CalculationsEditor, ex);
      }
   }
   #endregion
}
