/*
 * Opens the Configurations and Maintenance dialogs from the main window's title bar by raising
 * Click on their buttons, then checks that a configuration is saved and read back, that an
 * operation runs to completion, and how a refused operation list is shown. TitleBarButton finds
 * the Maintenance button by its tooltip and the Configurations button through its position beside
 * it, and OpenConfigurationAsync waits for the dialog's view model to reach Normal.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Welletec.Avalonia;
using Welletec.Avalonia.Extensions;
using Welletec.Data.Manipulation;
using Xunit;
using static Welletec.Calculations.UI.Tests.EditorFixture;

namespace Welletec.Calculations.UI.Tests;

/// <summary>
/// The Configurations and Maintenance dialogs of the title bar, against the server and the stand-ins.
/// </summary>
[Collection(EditorCollection.Name)]
public class DialogsTests(EditorFixture fixture)
{
	[AvaloniaFact]
	public async Task ConfigurationIsSavedAndReadBack()
	{
		await fixture.SignInAsync();
		var (dialog, config) = await OpenConfigurationAsync();
		// Exactly one storage configuration is expected.
		var storage = config.Configurations.Single();
		config.DecimalPlaces = 3;
		storage.SelectReferenceBookLocationCommand.Execute(null);
		var select = await DialogAsync<SelectReferenceBookDialog>();
		ReferenceBookListViewModel books = null;
		// The book list is used only after it reaches Normal, because Single would throw on a list
		// still loading.
		await WaitAsync(() => (books = select.DataContext as ReferenceBookListViewModel)?.State == ViewModelState.Normal, "the reference books");
		books.SelectedItem = books.Items.Single(item => item.Name == "Стандартные изделия");
		await CloseAsync(select, "PART_OkButton");
		Assert.Equal("Стандартные изделия", storage.MaterialsAndSortamentsName);
		await CloseAsync(dialog, "PART_OkButton");

		(dialog, config) = await OpenConfigurationAsync();
		Assert.Equal((3, "Стандартные изделия"), (config.DecimalPlaces, config.Configurations.Single().MaterialsAndSortamentsName));
		await CloseAsync(dialog, "PART_CancelButton");
	}

	[AvaloniaFact]
	public async Task MaintenanceOperationRunsToCompletion()
	{
		await fixture.SignInAsync();
		TitleBarButton(1).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
		var dialog = await DialogAsync<MaintenanceDialog>();
		var maintenance = (MaintenanceViewModel)dialog.DataContext!;
		await WaitAsync(() => maintenance.State == ViewModelState.Normal, "the operations");
		// The test runs whatever operation is selected by default.
		var operation = maintenance.SelectedOperation;

		operation.StartCommand.Execute(null);
		await WaitAsync(() => operation.State == OperationState.InProgress, "the start");
		// The dialog stays open while the operation runs.
		dialog.Close();
		Assert.True(dialog.IsVisible);
		// The operation and every step must end as Completed.
		await WaitAsync(() => operation.State != OperationState.InProgress, "the end of the operation");
		Assert.Equal(OperationState.Completed, operation.State);
		Assert.All(operation.Steps, step => Assert.Equal(OperationState.Completed, step.State));
		dialog.Close();
		// Once the operation has ended, Close is expected to actually close the dialog.
		await WaitAsync(() => !dialog.IsVisible, "the dialog to close");
	}

	[AvaloniaFact]
	public async Task RefusedMaintenanceListIsShown()
	{
		await fixture.SignInAsync();
		MaintenanceDialog dialog = null;
		await AsNonAdministratorAsync(async () =>
		{
			TitleBarButton(1).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
			dialog = await DialogAsync<MaintenanceDialog>();
			await AnswerAsync();
		});

		// A refused list leaves the view model in Error.
		Assert.Equal(ViewModelState.Error, ((MaintenanceViewModel)dialog.DataContext!).State);
		dialog.Close();
		await WaitAsync(() => !dialog.IsVisible, "the dialog to close");
	}

	/// <summary>The title bar's Configurations (0) or Maintenance (1) button, the last two of the main window's title.</summary>
	static Button TitleBarButton(int index)
	{
		var maintenance = Application.Current.GetMainWindow()!.GetVisualDescendants().OfType<Button>().Single(button => ToolTip.GetTip(button) as string == Resources.Maintenance);
		// The Configurations button is found from the Maintenance button's panel: the buttons are
		// reversed, one is skipped, and the next is taken. For a panel ending in [Configurations,
		// Maintenance], reversing gives [Maintenance, Configurations, ...], and skipping one gives
		// Configurations.
		return index == 1 ? maintenance : ((Panel)maintenance.Parent!).Children.OfType<Button>().Reverse().Skip(1).First();
	}

	static async Task<(GlobalConfigEditDialog, GlobalConfigViewModel)> OpenConfigurationAsync()
	{
		TitleBarButton(0).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
		var dialog = await DialogAsync<GlobalConfigEditDialog>();
		GlobalConfigViewModel config = null;
		// The assignment inside the condition keeps the view model for the caller once it reaches
		// Normal.
		await WaitAsync(() => (config = dialog.DataContext as GlobalConfigViewModel)?.State == ViewModelState.Normal, "the configuration");
		return (dialog, config);
	}
}
