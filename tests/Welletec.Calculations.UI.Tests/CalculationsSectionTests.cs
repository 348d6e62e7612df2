/*
 * Drives the calculations section of the main window through its view models, commands and
 * dialogs, then checks the results both in the UI and by reading the directory of calculations and
 * parameters directly. TreeAsync calls the fixture's SignInAsync, switches the first tab control
 * to its first page and waits for the tree view model to reach Normal. OpenCalculationAsync
 * creates a uniquely named final calculation at the root through the directory, reloads the tree
 * and passes it to SelectAsync, which selects it and waits until the parameters view shows that
 * calculation. Tests share one fixture through the collection, so each creates data under fresh
 * names.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Welletec.Avalonia;
using Welletec.Avalonia.Extensions;
using Welletec.Avalonia.Dialogs;
using Welletec.Calculations.Web;
using Welletec.Calculations.Web.DataModels;
using Welletec.Common.Web.Integration;
using Welletec.Common.Web.Integration.App;
using Welletec.Measurements;
using Xunit;
using static Welletec.Calculations.UI.Tests.EditorFixture;

namespace Welletec.Calculations.UI.Tests;

/// <summary>
/// The calculations section of the main window: the tree, the parameters of the selected calculation and the
/// parameter dialog, driven through their view models and dialogs as the running editor joins them.
/// </summary>
[Collection(EditorCollection.Name)]
public class CalculationsSectionTests(EditorFixture fixture)
{
	[AvaloniaFact]
	public async Task CalculationIsCreatedRenamedCopiedAndDeleted()
	{
		// The tree is fetched before the directory so that sign-in has happened first.
		var tree = await TreeAsync();
		var directory = Application.Current.GetExecutionContext().Directory.Calculations;
		// A GUID in "N" format is 32 hex digits, and the first 8 make the group name unique among
		// runs that share the server.
		var group = await CreateAsync(tree.AddRootCalculationGroupCommand, "Группа " + Guid.NewGuid().ToString("N")[..8], tree.Items);
		// The root-group command gives a non-final item, while the calculation command below gives
		// a final one.
		Assert.False(group.IsFinal);
		// The new calculation is looked up among group.Items, so the group must be selected before
		// the add command runs.
		tree.SelectedItem = group;
		var calculation = await CreateAsync(tree.AddCalculationCommand, "Расчёт", group.Items);
		Assert.True(calculation.IsFinal);

		tree.SelectedItem = calculation;
		// The edit command works on the selected item, which is why the calculation is selected
		// first.
		tree.EditCalculationCommand.Execute(null);
		await FillAsync<CalculationEditDialog, CalculationViewModel>(viewModel => viewModel.Name = "Расчёт 1");
		await WaitAsync(() => calculation.Name == "Расчёт 1", "the rename");

		// A copy pasted beside its source clashes with its name and gets the date appended.
		tree.CopyCalculationCommand.Execute(null);
		tree.SelectedItem = group;
		tree.PasteCalculationCommand.Execute(null);
		// Two children means the original and the pasted copy.
		await WaitAsync(() => group.Items.Count == 2, "the pasted copy");
		var children = await directory.GetMultipleAsync(new CalculationsRequestDto { ParentId = group.Id });
		// Names are cut to at most 10 characters so that the appended, varying part is ignored:
		// "Расчёт 1" (8 characters) stays whole and the copy becomes "Расчёт 1 (". Order() makes
		// the check independent of the order the server returns.
		Assert.Equal(["Расчёт 1", "Расчёт 1 ("], children.Select(item => item.Name[..Math.Min(10, item.Name.Length)]).Order());

		// Pasted into the root, the copy stands at the top of the tree.
		tree.PasteCalculationInRootCommand.Execute(null);
		// The copy is still on the clipboard, so a second paste works, and in the root it must
		// keep the plain name.
		await WaitAsync(() => tree.Items.Any(item => item.Name == "Расчёт 1"), "the copy in the root");

		tree.SelectedItem = group;
		// The removal applies to the selected group together with its children.
		tree.RemoveCalculationCommand.Execute(null);
		await AnswerAsync();
		await WaitAsync(() => !tree.Items.Contains(group), "the removal");
		// An empty request reads calculations with no parent filter, so the group must be gone
		// everywhere on the server, not only from the tree.
		Assert.DoesNotContain(await directory.GetMultipleAsync(new CalculationsRequestDto()), item => item.Id == group.Id);
	}

	[AvaloniaFact]
	public async Task ParameterWithRangeAndUnitIsAddedMovedAndReadBack()
	{
		var (parameters, calculation) = await OpenCalculationAsync();
		// The first nature that has a non-basic unit is used, so the stored values below have to
		// go through unit.Convert rather than equal the typed numbers.
		var nature = UnitsDirectory.Instance.Natures.First(item => item.Units.Any(unit => !unit.IsBasic));
		var unit = nature.Units.First(item => !item.IsBasic);

		parameters.AddParameterCommand.Execute(null);
		var (dialog, parameter) = await ParameterDialogAsync();
		parameter.Designation = "L";
		parameter.Name = "Длина";
		var source = (UserParameterValueSourceViewModel)parameter.ValueSource;
		source.AllowableValuesType = AllowableValuesType.Range;
		var range = (RangeRestrictionViewModel<double>)((DoubleValueRestrictionsViewModel)source.Restrictions!).Data;
		range.Max = 2;
		range.Min = 1;
		source.SelectMeasurementUnitCommand.Execute(null);
		// The unit picker is another window, and the test relies on its first two ListBoxes in
		// logical order being the nature list and the unit list.
		var picker = await DialogAsync<Welletec.Measurements.AUI.MainWindow>();
		var lists = picker.GetLogicalDescendants().OfType<ListBox>().ToList();
		lists[0].SelectedItem = nature;
		lists[1].SelectedItem = unit;
		await CloseAsync(picker, "PART_OkButton");
		// The unit reaches the value source only after the picker closes, so the wait comes before
		// the parameter dialog is confirmed.
		await WaitAsync(() => source.MeasurementsUnitId == unit.Id, "the unit");
		await CloseAsync(dialog, "PART_OkButton");
		await WaitAsync(() => parameters.Parameters.Count == 1, "the first parameter");

		parameters.AddParameterCommand.Execute(null);
		await FillAsync<ParameterEditDialog, ParameterViewModel>(viewModel => (viewModel.Designation, viewModel.Name) = ("M", "Масса"));
		await WaitAsync(() => parameters.Parameters.Count == 2, "both parameters");
		var m = parameters.Parameters.Single(item => item.Designation == "M");
		parameters.SelectedParameter = m;
		parameters.MoveParameterUpCommand.Execute(null);
		// L was added first with step 1 and M second with step 2, so one move up gives M step 1
		// and L step 2.
		await WaitAsync(() => m.OrderStep == 1, "the move");

		// The order and restriction are read back from the server, not from the view models.
		var saved = await Application.Current.GetExecutionContext().Directory.Parameters.FindAsync(new FindParametersRequestDto { CalculationId = calculation.Id });
		Assert.Equal(["M", "L"], saved.OrderBy(item => item.OrderStep).Select(item => item.Designation));
		var restriction = (UserValueSourceDto)saved.Single(item => item.Designation == "L").ValueSource;
		Assert.Equal((AllowableValuesType.Range, unit.Id), (restriction.AllowableValuesType, restriction.MeasurementsUnitId));
		// The bounds are stored as invariant-culture text, converted with unit.Convert(value,
		// false). For a range of 1 to 2 the stored texts parse to unit.Convert(1, false) and
		// unit.Convert(2, false).
		Assert.Equal([unit.Convert(1, false), unit.Convert(2, false)], restriction.AllowableValues.Select(item => double.Parse(item.Value, System.Globalization.CultureInfo.InvariantCulture)));

		// The dialog shows the stored range in the parameter's unit again.
		parameters.SelectedParameter = parameters.Parameters.Single(item => item.Designation == "L");
		parameters.EditParameterCommand.Execute(null);
		(dialog, parameter) = await ParameterDialogAsync();
		source = (UserParameterValueSourceViewModel)parameter.ValueSource;
		range = (RangeRestrictionViewModel<double>)((DoubleValueRestrictionsViewModel)source.Restrictions!).Data;
		// Rounding to 9 places absorbs floating-point residue from converting the stored values
		// back into the chosen unit.
		Assert.Equal((1d, 2d, unit.Designation), (Math.Round(range.Min, 9), Math.Round(range.Max, 9), source.MeasurementUnitDesignation));
		// Cancel leaves the saved parameter as checked above.
		await CloseAsync(dialog, "PART_CancelButton");
	}

	[AvaloniaFact]
	public async Task BadOrTakenDesignationIsRefused()
	{
		var (parameters, calculation) = await OpenCalculationAsync();
		var directory = Application.Current.GetExecutionContext().Directory.Parameters;
		// The existing parameter is created on the server directly, so the tree must be reloaded
		// and the calculation reselected for the view to list it.
		await directory.CreateAsync(new ParameterDto { CalculationId = calculation.Id, Designation = "L", Name = "Длина", OrderStep = 1 });
		await (await TreeAsync()).InitializeAsync(CancellationToken.None);
		(parameters, _) = await SelectAsync(calculation);

		parameters.AddParameterCommand.Execute(null);
		var (dialog, parameter) = await ParameterDialogAsync();
		parameter.Name = "Ширина";
		// "1B" must fail the format check, and "l" must clash with the existing "L", so the in-use
		// check ignores case.
		foreach (var (designation, error) in new[] { ("1B", Welletec.Resources.ValueHasIncorrectFormat), ("l", Resources.ParameterDesignationAlreadyInUse) })
		{
			parameter.Designation = designation;
			// Exactly one error message must be reported for Designation in each case.
			Assert.Equal([error], parameter.GetErrors(nameof(ParameterViewModel.Designation)).Cast<string>());
			Click(dialog, "PART_OkButton");
			// The pause gives the dialog time to close if the OK press were accepted, so the
			// visibility check that follows means something.
			await Task.Delay(200);
			Assert.True(dialog.IsVisible);
		}

		await CloseAsync(dialog, "PART_CancelButton");
		// Only the parameter made before the dialog may exist.
		Assert.Single(await directory.FindAsync(new FindParametersRequestDto { CalculationId = calculation.Id }));
	}

	[AvaloniaFact]
	public async Task ChangesTheServerRefusesLeaveTheTreeAndTheParameters()
	{
		var (parameters, calculation) = await OpenCalculationAsync();
		var directory = Application.Current.GetExecutionContext().Directory;
		await directory.Parameters.CreateAsync(new ParameterDto { CalculationId = calculation.Id, Designation = "L", Name = "Длина", OrderStep = 1 });
		// The group is created straight at the root as the paste target.
		var group = new CalculationDto { Name = "Группа " + Guid.NewGuid().ToString("N")[..8], ParentId = Web.Server.Repositories.RepositoryManager.RootCalculationId };
		await directory.Calculations.CreateAsync(group);
		await (await TreeAsync()).InitializeAsync(CancellationToken.None);
		(parameters, _) = await SelectAsync(calculation);
		// The tree is fetched again after the reload and reselection, and its selected item is the
		// calculation to remove.
		var tree = await TreeAsync();
		var item = tree.SelectedItem;
		parameters.SelectedParameter = parameters.Parameters.Single();

		// Inside this block the server refuses the changes, which the assertions after it check.
		await AsNonAdministratorAsync(async () =>
		{
			// A refused copy leaves nothing new in the group.
			tree.CopyCalculationCommand.Execute(null);
			tree.SelectedItem = tree.Items.Single(candidate => candidate.Id == group.Id);
			tree.PasteCalculationCommand.Execute(null);
			await AnswerAsync();
			tree.SelectedItem = item;
			// A refused delete keeps the calculation in the tree and the parameter in the list.
			tree.RemoveCalculationCommand.Execute(null);
			await AnswerAsync();
			// The refused removal is answered twice, where the refused paste is answered once.
			await AnswerAsync();
			parameters.RemoveParameterCommand.Execute(null);
			var question = await DialogAsync<MessageDialog>();
			// The confirmation's OK button is found among the visible buttons by its text and
			// pressed by raising the routed Click event, so the removal request is actually sent.
			question.GetVisualDescendants().OfType<Button>().Single(button => button.IsEffectivelyVisible && button.Content as string == "OK").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
			await AnswerAsync();
		});

		Assert.Contains(item, tree.Items);
		Assert.Single(parameters.Parameters);
		// Nothing was added under the group by the refused paste.
		Assert.Empty(await directory.Calculations.GetMultipleAsync(new CalculationsRequestDto { ParentId = group.Id }));
	}

	[AvaloniaFact]
	public async Task CutParameterStaysWhenItsCopyIsRefused()
	{
		var (source, from) = await OpenCalculationAsync();
		var directory = Application.Current.GetExecutionContext().Directory;
		await directory.Parameters.CreateAsync(new ParameterDto { CalculationId = from.Id, Designation = "L", Name = "Длина", OrderStep = 1 });
		var (target, to) = await OpenCalculationAsync();
		(source, _) = await SelectAsync(from);
		source.SelectedParameter = source.Parameters.Single();
		// The cut is taken from the source calculation before the target is selected.
		source.CutParameterCommand.Execute(null);
		(target, _) = await SelectAsync(to);

		// The target calculation is removed meanwhile in another session, so the server refuses the copy.
		await directory.Calculations.DeleteAsync(to.Id);
		target.PasteParameterCommand.Execute(null);
		await AnswerAsync();
		// The pause and the always-true wait let pending work on the UI thread finish before the
		// asserts.
		await Task.Delay(300);
		await WaitAsync(() => true, "the UI thread's jobs");

		Assert.Empty(target.Parameters);
		// The cut parameter must still exist in the source calculation, because the copy it
		// depends on failed.
		Assert.Single(await directory.Parameters.FindAsync(new FindParametersRequestDto { CalculationId = from.Id }));
	}

	[AvaloniaFact]
	public void ListItemMovedToTheEndKeepsItsValueInPlace()
	{
		// The list holds the value 1 twice, at index 0 and index 2.
		var restriction = new ParameterEnumerableRestriction<double>([1, 2, 1, 3], new DoubleValueRestrictions());
		var list = new EnumerableRestrictionViewModel<double>(restriction);

		// Moving the item at index 2 to null puts it at the end. [1, 2, 1, 3] becomes [1, 2, 3,
		// 1], whereas moving the first 1 would give [2, 1, 3, 1], so the item is moved by
		// identity, not by value.
		list.Move(list.Items.ElementAt(2), null);

		Assert.Equal([1d, 2, 3, 1], list.Items.Select(item => (double)item.Value!));
		// The underlying restriction must change the same way as the view model's items.
		Assert.Equal([1d, 2, 3, 1], restriction);
	}

	[AvaloniaFact]
	public async Task GuideSourceIsCompletedThroughTheLocalHost()
	{
		var (parameters, calculation) = await OpenCalculationAsync();
		var context = Application.Current.GetExecutionContext();
		// The browser the editor opens is a script that only writes down the integrator page's address.
		var bin = Directory.CreateTempSubdirectory("calc-ui-browser-").FullName;
		var script = Path.Combine(bin, "xdg-open");
		// The script writes its first argument into a file named url in that folder; the folder
		// path is single-quoted for the shell.
		File.WriteAllText(script, $"#!/bin/sh\necho \"$1\" > '{bin}/url'\n");
		// Without the execute bit the script could not be found and run through PATH.
		File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
		var path = Environment.GetEnvironmentVariable("PATH");
		// The folder is put first on PATH so that its xdg-open is found before any other.
		Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
		try
		{
			parameters.AddParameterCommand.Execute(null);
			var (dialog, parameter) = await ParameterDialogAsync();
			(parameter.Designation, parameter.Name, parameter.ValueSourceType) = ("Ro", "Плотность", ValueSourceType.Guide);
			var guide = (GuideParameterValueSourceViewModel)parameter.ValueSource;
			guide.SelectPropertyDefinitionCommand.Execute(null);
			// The condition requires the file to exist and to contain "port=", so a file that is
			// only partly written does not count.
			await WaitAsync(() => File.Exists(Path.Combine(bin, "url")) && File.ReadAllText(Path.Combine(bin, "url")).Contains("port="), "the integrator page");

			var page = new Uri(File.ReadAllText(Path.Combine(bin, "url")).Trim());
			// The opened page must be the server's /integrator page.
			Assert.Equal(fixture.ServerAddress.ToString().TrimEnd('/') + "/integrator", page.GetLeftPart(UriPartial.Path));
			// The query is split on '&' and '=' without decoding, which is enough for the port and
			// id values read below.
			var query = page.Query.TrimStart('?').Split('&').Select(item => item.Split('=')).ToDictionary(item => item[0], item => item[1]);
			// The trailing slash keeps the id segment, so the relative "context" and "complete"
			// resolve below it.
			using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{query["port"]}/api/{query["id"]}/") };
			var integration = await http.GetFromJsonAsync<IntegrationContextDto>("context");
			// The local host hands out the action and the editor's current access token.
			Assert.Equal(("select-property-definition", context.AuthenticationManager.AccessToken), (integration!.Action, integration.AccessToken));
			// A browser lets only the server's own page, the integrator, read the local host.
			foreach (var origin in new[] { fixture.ServerAddress.GetLeftPart(UriPartial.Authority), "http://example.com" })
			{
				using var request = new HttpRequestMessage(HttpMethod.Get, "context") { Headers = { { "Origin", origin } } };
				var response = await http.SendAsync(request);
				// The server's own origin must be echoed back in Access-Control-Allow-Origin,
				// while the foreign origin must get no such header.
				Assert.Equal(origin == "http://example.com" ? null : origin, response.Headers.TryGetValues("Access-Control-Allow-Origin", out var allowed) ? allowed.Single() : null);
			}

			var offThread = false;
			// The flag only ever turns on, so a single change raised off the UI thread is enough
			// to fail the check below.
			guide.PropertyChanged += (_, _) => offThread |= !Dispatcher.UIThread.CheckAccess();
			var property = new PolynomIdentifiableObjectDto { Name = "Плотность материала", ObjectId = 7, TypeId = 48 };
			(await http.PostAsJsonAsync("complete", new IntegrationCompleteDto { IsSuccess = true, Result = JsonSerializer.Serialize(property) })).EnsureSuccessStatusCode();
			await WaitAsync(() => guide.Property == property.Name, "the completed selection");
			Assert.False(offThread, "the selection changed off the UI thread");
			await CloseAsync(dialog, "PART_OkButton");

			var saved = (await context.Directory.Parameters.FindAsync(new FindParametersRequestDto { CalculationId = calculation.Id })).Single();
			// The saved guide source keeps the name and the ObjectId as text.
			Assert.Equal((property.Name, "7"), (((GuideValueSourceDto)saved.ValueSource).Name, ((GuideValueSourceDto)saved.ValueSource).Reference));
		}
		finally
		{
			// PATH is restored and the folder is removed even on failure, so later tests do not
			// run the script.
			Environment.SetEnvironmentVariable("PATH", path);
			Directory.Delete(bin, true);
		}
	}

	async Task<CalculationsTreeViewModel> TreeAsync()
	{
		await fixture.SignInAsync();
		// Other tests may have left the main view on another section.
		Application.Current.GetMainWindow()!.GetVisualDescendants().OfType<TabControl>().First().SelectedIndex = 0;
		CalculationsTreeViewModel tree = null;
		// The assignment inside the condition keeps the latest view model. While the view is
		// absent, SingleOrDefault gives null, which never equals Normal.
		await WaitAsync(() => (tree = Application.Current.GetMainWindow().GetVisualDescendants().OfType<CalculationsTreeView>().SingleOrDefault()?.DataContext as CalculationsTreeViewModel)?.State == ViewModelState.Normal, "the calculations tree");
		return tree;
	}

	/// <summary>Creates a calculation of its own for a test at the top of the tree and selects it.</summary>
	async Task<(CalculationParametersViewModel, CalculationDto)> OpenCalculationAsync()
	{
		var tree = await TreeAsync();
		// IsFinal makes it a calculation rather than a group, placed at the root.
		var calculation = new CalculationDto { Name = "Расчёт " + Guid.NewGuid().ToString("N")[..8], IsFinal = true, ParentId = Web.Server.Repositories.RepositoryManager.RootCalculationId };
		await Application.Current.GetExecutionContext().Directory.Calculations.CreateAsync(calculation);
		// The reload is needed because SelectAsync uses Single, which throws if the new item is
		// not yet in the tree.
		await tree.InitializeAsync(CancellationToken.None);
		return await SelectAsync(calculation);
	}

	async Task<(CalculationParametersViewModel, CalculationDto)> SelectAsync(CalculationDto calculation)
	{
		var tree = await TreeAsync();
		tree.SelectedItem = tree.Items.Single(item => item.Id == calculation.Id);
		var view = Application.Current.GetMainWindow()!.GetVisualDescendants().OfType<CalculationParametersView>().Single();
		CalculationParametersViewModel parameters = null;
		// The view's Calculation id is checked as well, so a view model still Normal for the
		// previous calculation does not satisfy the wait.
		await WaitAsync(() => view.Calculation?.Id == calculation.Id && (parameters = view.DataContext as CalculationParametersViewModel)?.State == ViewModelState.Normal, "the parameters");
		return (parameters, calculation);
	}

	static async Task<CalculationsTreeItemViewModel> CreateAsync(ICommand command, string name, IEnumerable<CalculationsTreeItemViewModel> items)
	{
		command.Execute(null);
		await FillAsync<CalculationEditDialog, CalculationViewModel>(viewModel => viewModel.Name = name);
		CalculationsTreeItemViewModel item = null;
		// The item is found by its name among the given items, so callers pass names that are
		// unique there.
		await WaitAsync(() => (item = items.FirstOrDefault(candidate => candidate.Name == name)) != null, name);
		return item;
	}

	static async Task<(ParameterEditDialog, ParameterViewModel)> ParameterDialogAsync()
	{
		var dialog = await DialogAsync<ParameterEditDialog>();
		var parameter = (ParameterViewModel)dialog.DataContext!;
		// Both the parameter and its value source must be Normal before the tests cast or edit the
		// value source.
		await WaitAsync(() => parameter.State == ViewModelState.Normal && parameter.ValueSource.State == ViewModelState.Normal, "the parameter dialog");
		return (dialog, parameter);
	}

	static async Task FillAsync<TDialog, TViewModel>(Action<TViewModel> fill) where TDialog : Window
	{
		var dialog = await DialogAsync<TDialog>();
		fill((TViewModel)dialog.DataContext!);
		await CloseAsync(dialog, "PART_OkButton");
	}
}
