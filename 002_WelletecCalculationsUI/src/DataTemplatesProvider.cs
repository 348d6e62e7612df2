/*
 * Builds two shared data templates that turn restriction view models into editors bound by
 * property name to the presented item. The single template picks a numeric box, text box or check
 * box by value type, while the range template lays out Min and Max boxes around a dash. Both
 * templates accept any non-null item, so type checks happen only inside the builders.
 */
using Welletec.Avalonia.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Layout;

namespace Welletec.Calculations.UI
{
	internal static class DataTemplatesProvider
	{
		public static FuncDataTemplate<object> SingleRestrictionDataTemplate { get; } = new FuncDataTemplate<object>(resrt => resrt != null, BuildSingleRestrictionPresenter);

		public static FuncDataTemplate<object> RangeRestrictionDataTemplate { get; } = new FuncDataTemplate<object>(resrt => resrt != null, BuildRangeRestrictionPresenter);

		private static Control BuildSingleRestrictionPresenter(object restriction)
		{
			if (restriction is SingleRestrictionViewModel<double>)
				return new DoubleValueBox
				{
					[!DoubleValueBox.ValueProperty] = new global::Avalonia.Data.Binding(nameof(SingleRestrictionViewModel<double>.Value))
				};

			if (restriction is SingleRestrictionViewModel<string>)
				return new TextBox
				{
					[!TextBox.TextProperty] = new global::Avalonia.Data.Binding(nameof(SingleRestrictionViewModel<string>.Value))
				};

			if (restriction is SingleRestrictionViewModel<bool>)
				return new CheckBox
				{
					[!ToggleButton.IsCheckedProperty] = new global::Avalonia.Data.Binding(nameof(SingleRestrictionViewModel<string>.Value))
				};

			// Value types other than double, string and bool end up here with no control.
			return null;
		}

		private static Control BuildRangeRestrictionPresenter(object restriction)
		{
			// The pattern match gives the typed overload below a strongly typed argument for the
			// layout.
			if (restriction is RangeRestrictionViewModel<double> resrt)
				return BuildRangeRestrictionPresenter(resrt);

			return null;
		}

		private static Control BuildRangeRestrictionPresenter(RangeRestrictionViewModel<double> restriction)
		{
			var grid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitions("*,Auto,*")
			};

			// No column is set, so this box stays in column 0 by default.
			var box1 = new DoubleValueBox
			{
				[!DoubleValueBox.ValueProperty] = new global::Avalonia.Data.Binding(nameof(RangeRestrictionViewModel<double>.Min))
			};

			// The Auto column sizes to this dash, and the two star columns split the remaining
			// width equally.
			var tbld = new TextBlock { Text = "—", VerticalAlignment = VerticalAlignment.Center };
			tbld.SetValue(Grid.ColumnProperty, 1);

			var box2 = new DoubleValueBox
			{
				[!DoubleValueBox.ValueProperty] = new global::Avalonia.Data.Binding(nameof(RangeRestrictionViewModel<double>.Max)),
			};
			box2.SetValue(Grid.ColumnProperty, 2);

			grid.Children.Add(box1);
			grid.Children.Add(tbld);
			grid.Children.Add(box2);

			return grid;
		}
	}
}
