/*
 * Drives the tables section of the editor end to end. Each test signs in, selects the tables tab
 * and waits for the list view model, then runs its commands and answers the dialogs they open. The
 * results are checked against the server through the execution context's directory. Tables a test
 * needs are made directly on the server by CreateTableAsync. Cells are chosen by simulated mouse
 * clicks on their views and edits are typed as keyboard input, so the view's own selection
 * handling runs.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Welletec.Avalonia;
using Welletec.Avalonia.Extensions;
using Welletec.Avalonia.Dialogs;
using Welletec.Calculations.Web;
using Welletec.Calculations.Web.DataModels;
using Welletec.Measurements;
using Xunit;
using static Welletec.Calculations.UI.Tests.EditorFixture;

namespace Welletec.Calculations.UI.Tests;

/// <summary>
/// The tables section of the main window: the list, the table dialogs and the content editor, driven through
/// their view models and dialogs as the running editor joins them.
/// </summary>
[Collection(EditorCollection.Name)]
public class TablesSectionTests(EditorFixture fixture)
{
	[AvaloniaFact]
	public async Task TableIsCreatedAndItsEditedContentIsSavedAndReadBack()
	{
		var (list, section) = await SectionAsync();
		// Eight characters of a new GUID keep the name distinct from tables that earlier tests,
		// sharing the database, have left behind.
		var name = "Таблица " + Guid.NewGuid().ToString("N")[..8];
		list.AddTableCommand.Execute(null);
		var dialog = await DialogAsync<TableEditDialog>();
		((TableViewModel)dialog.DataContext!).Name = name;
		await CloseAsync(dialog, "PART_OkButton");
		// The new table is recognised by the selection carrying the chosen name.
		await WaitAsync(() => list.SelectedItem?.Name == name, "the new table");
		// ContentAsync waits until the content panel's view model is loaded and its edit command
		// can run.
		var content = await ContentAsync(section, list.SelectedItem!.Id);

		content.EditTableContentCommand.Execute(null);
		var editorDialog = await DialogAsync<EditTableContentDialog>();
		var editor = (TableContentEditorViewModel)editorDialog.DataContext!;
		await WaitAsync(() => editor.State == ViewModelState.Normal && editor.DataTable != null, "the content editor");
		var table = editor.DataTable!;
		// The data cell is chosen in the view, a row is inserted below it, and the left header merges with the new one.
		await ClickCellAsync(editorDialog, table[2, 2]);
		// The click through the view must also set the view model's selection, which the row and
		// merge commands act on.
		Assert.Same(table[2, 2], editor.SelectedCell);
		editor.InsertDownRowCommand.Execute(null);
		await ClickCellAsync(editorDialog, table[2, 0]);
		editor.MergeWithBottomCommand.Execute(null);
		// After the insert, row 3 is the new row, so [3, 2] is its data cell and receives the
		// typed value.
		await ClickCellAsync(editorDialog, table[3, 2]);
		editorDialog.KeyTextInput("2.5");
		// Enter commits the typed text into the cell before the dialog closes.
		editorDialog.KeyPress(Key.Enter, RawInputModifiers.None);
		await CloseAsync(editorDialog, "PART_OkButton");

		// The content is read back from the server, not from the editor, so the assertion sees
		// what was saved.
		var saved = DataTableReaderWriter.Read((await Context.Directory.Tables.GetByIdAsync(list.SelectedItem.Id))!.Content);
		// Trace: the default layout's 4 rows grow to 5 with the inserted row. The left header in
		// row 2 spans 2 rows, so row 3's header cell is merged into it. The new data cell holds
		// the text as typed.
		Assert.Equal((5, 2, true, "2.5"), (saved.Rows.Count, saved[2, 0].RowSpan, saved[3, 0].IsMerged, saved[3, 2].Value));
		// The section shows the saved content again.
		await WaitAsync(() => (section.FindControl<Grid>("_ContentPanel")!.DataContext as TableContentViewModel)?.DataTable?.Rows.Count == 5, "the reloaded content");
	}

	[AvaloniaFact]
	public async Task RemovingTheLastDataRowSelectsTheComment()
	{
		await fixture.SignInAsync();
		// SectionAsync initializes the list again, so the table created here is among its items.
		var created = await CreateTableAsync(null, "1");
		var (list, section) = await SectionAsync();
		list.SelectedItem = list.Items.Single(item => item.Id == created.Id);
		(await ContentAsync(section, created.Id)).EditTableContentCommand.Execute(null);
		var editorDialog = await DialogAsync<EditTableContentDialog>();
		var editor = (TableContentEditorViewModel)editorDialog.DataContext!;
		await WaitAsync(() => editor.State == ViewModelState.Normal && editor.DataTable != null, "the content editor");
		var table = editor.DataTable!;
		await ClickCellAsync(editorDialog, table[2, 2]);
		// The table now has 5 rows: the default 4 and the one inserted below the data row.
		editor.InsertDownRowCommand.Execute(null);

		// The row above the comment goes, and the comment row, one cell across the table, is selected.
		await ClickCellAsync(editorDialog, table[3, 2]);
		editor.RemoveCurrentRowCommand.Execute(null);
		Assert.Equal(4, table.Rows.Count);
		Assert.Same(table[3, 0], editor.SelectedCell);
		// CloseAsync waits until the editor is hidden, so later dialog lookups do not find it.
		await CloseAsync(editorDialog, "PART_CancelButton");
	}

	[AvaloniaFact]
	public async Task RefusedCopyAddsNoTable()
	{
		await fixture.SignInAsync();
		var table = await CreateTableAsync(null, "1");
		var (list, _) = await SectionAsync();
		list.SelectedItem = list.Items.Single(item => item.Id == table.Id);
		// The count taken before the refused copy is compared afterwards; any table added would
		// show as a difference.
		var count = list.Items.Count;

		await AsNonAdministratorAsync(async () =>
		{
			// The copy runs as the plain user. The editor shows a message for the refusal, and
			// AnswerAsync closes it with its default button.
			list.CopyTableCommand.Execute(null);
			await AnswerAsync();
		});

		Assert.Equal(count, list.Items.Count);
	}

	[AvaloniaFact]
	public async Task UnitChangeConvertsTheValues()
	{
		// Picks the first nature that has a non-basic unit with a zero offset, and then that unit.
		var nature = UnitsDirectory.Instance.Natures.First(item => item.Units.Count(unit => !unit.IsBasic && unit.Offset == 0) > 0);
		var unit = nature.Units.First(item => !item.IsBasic && item.Offset == 0);
		await fixture.SignInAsync();
		// The table is stored in the nature's basic unit, with 10 in its data cell.
		var table = await CreateTableAsync(nature.BasicUnit.Id, "10");
		var (list, section) = await SectionAsync();
		list.SelectedItem = list.Items.Single(item => item.Id == table.Id);
		// The shown content is kept so the wait below can tell the reloaded view model from this
		// one.
		var shown = await ContentAsync(section, table.Id);

		list.EditTableCommand.Execute(null);
		var dialog = await DialogAsync<TableEditDialog>();
		((TableViewModel)dialog.DataContext!).MeasurementsUnitId = unit.Id;
		await CloseAsync(dialog, "PART_OkButton");

		// The numbers shown stay, so the stored values (in the basic unit) follow the new unit.
		await WaitAsync(() => section.FindControl<Grid>("_ContentPanel")!.DataContext is TableContentViewModel content && content != shown
			&& content.DataTable?[2, 2].Value == "10", "the converted content");
		var saved = (await Context.Directory.Tables.GetByIdAsync(table.Id))!;
		// Expected: the table now names the new unit, and its stored data cell holds
		// unit.Convert(10, false), parsed with the invariant culture.
		Assert.Equal((unit.Id, unit.Convert(10, false)), (saved.MeasurementsUnitId, double.Parse(DataTableReaderWriter.Read(saved.Content)[2, 2].Value, System.Globalization.CultureInfo.InvariantCulture)));
	}

	[AvaloniaFact]
	public async Task DeletingTableUsedByParameterWarns()
	{
		await fixture.SignInAsync();
		var table = await CreateTableAsync(null, "1");
		var calculation = new CalculationDto { Name = "Расчёт " + Guid.NewGuid().ToString("N")[..8], IsFinal = true };
		await Context.Directory.Calculations.CreateAsync(calculation);
		// A parameter whose value source is the table makes the table used by exactly one
		// parameter.
		await Context.Directory.Parameters.CreateAsync(new ParameterDto
		{
			CalculationId = calculation.Id, Designation = "T", Name = "Из таблицы", OrderStep = 1, ValueSource = new TableValueSourceDto { TableId = table.Id }
		});
		var (list, _) = await SectionAsync();
		list.SelectedItem = list.Items.Single(item => item.Id == table.Id);

		list.ShowAssociatedParametersCommand.Execute(null);
		var parametersDialog = await DialogAsync<TableAssociatedParametersDialog>();
		// The dialog lists exactly that parameter.
		Assert.Equal("T", parametersDialog.AssociatedParameters.Single().Designation);
		await CloseAsync(parametersDialog, "PART_OkButton");

		list.RemoveTableCommand.Execute(null);
		var message = await DialogAsync<MessageDialog>();
		// The warning is found by comparing every text block with the resource text formatted with
		// a count of 1, the one parameter created above.
		Assert.Contains(message.GetVisualDescendants().OfType<TextBlock>(), block => block.Text == string.Format(Resources.TableHasAssociatedParameters, 1));
		// The message is answered with its default button, after which the table is expected to be
		// removed from both the selection and the server.
		await CloseAsync(message, null);
		await WaitAsync(() => list.SelectedItem?.Id != table.Id, "the removal");
		Assert.Null(await Context.Directory.Tables.GetByIdAsync(table.Id));
	}

	/// <summary>
	/// The execution context the signed-in application holds; its directory calls the calculations
	/// server.
	/// </summary>
	static ExecutionContext Context => Application.Current.GetExecutionContext();

	/// <summary>Signs in, opens the Tables tab and waits for its list.</summary>
	async Task<(TablesListViewModel, TablesSectionView)> SectionAsync()
	{
		await fixture.SignInAsync();
		// Index 1 of the main window's first tab control is the tables tab.
		Application.Current.GetMainWindow()!.GetVisualDescendants().OfType<TabControl>().First().SelectedIndex = 1;
		TablesSectionView section = null;
		TablesListViewModel list = null;
		// The view and its view model are looked up again on each poll, since the section can
		// appear only after the tab change has been laid out.
		await WaitAsync(() => (list = (section = Application.Current.GetMainWindow().GetVisualDescendants().OfType<TablesSectionView>().SingleOrDefault())?.DataContext as TablesListViewModel)?.State == ViewModelState.Normal, "the tables list");
		// Initializing again reloads the items, so tables created on the server since the list
		// first loaded appear in it.
		await list.InitializeAsync(CancellationToken.None);
		return (list, section);
	}

	static async Task<TableContentViewModel> ContentAsync(TablesSectionView section, Guid id)
	{
		TableContentViewModel content = null;
		// All three conditions must hold before a test may open the content editor.
		await WaitAsync(() => (content = section.FindControl<Grid>("_ContentPanel")!.DataContext as TableContentViewModel)?.State == ViewModelState.Normal
			&& content.DataTable != null && content.EditTableContentCommand.CanExecute(null), "the table content");
		return content;
	}

	/// <summary>A table of the default layout, its data cell holding the value, made through the server.</summary>
	static async Task<TableDto> CreateTableAsync(string? unitId, string value)
	{
		var content = new DataTable();
		// A new DataTable has the default layout; [2, 2] is the data cell the tests read and
		// write.
		content[2, 2].Value = value;
		var table = new TableDto { Name = "Таблица " + Guid.NewGuid().ToString("N")[..8], MeasurementsUnitId = unitId, Content = (string)DataTableReaderWriter.Write(content) };
		await Context.Directory.Tables.CreateAsync(table);
		return table;
	}

	static async Task ClickCellAsync(Window window, DataTableCell cell)
	{
		// Layout is updated first so that the cell views exist and have bounds before one is
		// looked up and hit.
		window.UpdateLayout();
		var view = window.GetVisualDescendants().OfType<DataTableCellView>().Single(item => item.DataContext == cell);
		// The press goes to the cell's centre, translated into window coordinates; for a 40 by 20
		// cell that is the point (20, 10) inside it.
		var point = view.TranslatePoint(new Point(view.Bounds.Width / 2, view.Bounds.Height / 2), window)!.Value;
		window.MouseDown(point, MouseButton.Left);
		window.MouseUp(point, MouseButton.Left);
		// The wait on the view's IsSelected confirms the press reached that cell.
		await WaitAsync(() => view.IsSelected, "the selected cell");
	}
}
