/*
 * Builds the tree's view model on first load from an ExecutionContext resource found through the
 * control's resource lookup, initializes it asynchronously, and mirrors the view model's selected
 * item into two read-only direct properties. The load handler detaches itself so setup runs once,
 * but reattaches after a failed initialization so the next Loaded event retries after the error
 * dialog. Selection flows one way: the view model's PropertyChanged event sets SelectedCalculation
 * and SelectedCalculationItem, which notify any bindings.
 */
using Welletec.Avalonia;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.Web.DataModels;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Converters;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml.Converters;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Collections;
using Serilog;
using System;
using System.ComponentModel;
using System.Threading;

namespace Welletec.Calculations.UI;

public partial class CalculationsTreeView : UserControl
{
	private readonly ILogger _Logger;
		#region SelectedCalculation property implementation
	/// <summary>
	/// Bindable from outside, but only this control changes it, through the private setter.
	/// </summary>
	public static readonly DirectProperty<CalculationsTreeView, CalculationDto> SelectedCalculationProperty =
			AvaloniaProperty.RegisterDirect<CalculationsTreeView, CalculationDto>(
				nameof(SelectedCalculation), o => o.SelectedCalculation
			);
	
	private CalculationDto _SelectedCalculation;

	public CalculationDto SelectedCalculation
	{
		get => _SelectedCalculation;
		// SetAndRaise stores the value and raises a change notification only when it differs from
		// the current one.
		private set { SetAndRaise(SelectedCalculationProperty, ref _SelectedCalculation, value); }
	}
	#endregion

	#region SelectedCalculationItem property implementation
	internal static readonly DirectProperty<CalculationsTreeView, CalculationsTreeItemViewModel> SelectedCalculationItemProperty =
			AvaloniaProperty.RegisterDirect<CalculationsTreeView, CalculationsTreeItemViewModel>(
				nameof(SelectedCalculationItem), o => o.SelectedCalculationItem
			);

	private CalculationsTreeItemViewModel _SelectedCalculationItem;

	internal CalculationsTreeItemViewModel SelectedCalculationItem
	{
		get => _SelectedCalculationItem;
		private set { SetAndRaise(SelectedCalculationItemProperty, ref _SelectedCalculationItem, value); }
	}
	#endregion

	public CalculationsTreeView()

	{
		_Logger = Log.ForContext<CalculationsTreeView>();
		InitializeComponent();
		// Setup waits for Loaded because the resource lookup in OnLoaded depends on where the
		// control sits in the tree.
		Loaded += OnLoaded;
	}

	private async void OnLoaded(object sender, RoutedEventArgs args)
	{
		// Detached first so a later Loaded event does not build a second view model.
		Loaded -= OnLoaded;
		
		// Without a matching resource nothing is created and the handler stays detached, so the
		// tree stays empty with no retry.
		if (this.TryFindResource(typeof(ExecutionContext), null, out var context) && context is ExecutionContext executionContext)
		{
			var viewModel = new CalculationsTreeViewModel(executionContext);
			// Subscribed before InitializeAsync so a selection made during initialization still
			// reaches the properties.
			viewModel.PropertyChanged += OnDataContextPropertyChanged;
			DataContext = viewModel;

			try
			{
				await viewModel.InitializeAsync(CancellationToken.None);
			}
			catch (Exception ex)
			{
				_Logger.Error(ex, "Не удалось инициализировать дерево расчётов");
				// Reattached so the next Loaded event retries with a fresh view model.
				Loaded += OnLoaded;
				var window = Application.Current.GetActiveWindow();
				await MessageDialog.ShowException(window, Welletec.Calculations.UI.Resources.CalculationsEditor, ex);
			}
		}
	}

	private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs args)
	{
		if (args.PropertyName == nameof(CalculationsTreeViewModel.SelectedItem))
		{
			// Both values come from the current DataContext, not the sender; if it is not a
			// CalculationsTreeViewModel or nothing is selected, both become null.
			SelectedCalculation = (DataContext as CalculationsTreeViewModel)?.SelectedItem?.ToCalculation();
			SelectedCalculationItem = (DataContext as CalculationsTreeViewModel)?.SelectedItem;
		}
	}
}
