// Stand-in for the maker's enum picker (Welletec.Avalonia.Controls.EnumBox): a drop-down list of the values of the enum
// type given as ItemsSource, each shown by its display name.
using System.ComponentModel;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;

namespace Welletec.Avalonia.Controls;

/// <summary>Выпадающий список значений перечисления.</summary>
public class EnumBox : Decorator
{
	public static readonly StyledProperty<Type?> ItemsSourceProperty =
		AvaloniaProperty.Register<EnumBox, Type?>(nameof(ItemsSource));

	public static readonly StyledProperty<object?> SelectedItemProperty =
		AvaloniaProperty.Register<EnumBox, object?>(nameof(SelectedItem), defaultBindingMode: BindingMode.TwoWay);

	private readonly ComboBox _ComboBox = new()
	{
		HorizontalAlignment = global::Avalonia.Layout.HorizontalAlignment.Stretch,
		ItemTemplate = new FuncDataTemplate<object>((item, _) => new TextBlock { Text = GetDisplayName(item) })
	};

	private bool _IsSyncing;

	public EnumBox()
	{
		Child = _ComboBox;
		_ComboBox.SelectionChanged += (_, _) =>
		{
			if (!_IsSyncing)
				SelectedItem = _ComboBox.SelectedItem;
		};
	}

	/// <summary>Тип перечисления, значения которого показываются в списке.</summary>
	public Type? ItemsSource
	{
		get => GetValue(ItemsSourceProperty);
		set => SetValue(ItemsSourceProperty, value);
	}

	/// <summary>Выбранное значение.</summary>
	public object? SelectedItem
	{
		get => GetValue(SelectedItemProperty);
		set => SetValue(SelectedItemProperty, value);
	}

	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);

		if (change.Property != ItemsSourceProperty && change.Property != SelectedItemProperty)
			return;

		_IsSyncing = true;
		try
		{
			if (change.Property == ItemsSourceProperty)
				_ComboBox.ItemsSource = ItemsSource is { IsEnum: true } type ? Enum.GetValues(type) : null;
			_ComboBox.SelectedItem = SelectedItem;
		}
		finally
		{
			_IsSyncing = false;
		}
	}

	private static string? GetDisplayName(object? item)
	{
		if (item is not Enum value)
			return item?.ToString();

		var field = value.GetType().GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
		return field?.GetCustomAttribute<DisplayNameAttribute>(true)?.DisplayName ?? value.ToString();
	}
}
