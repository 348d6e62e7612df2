// Stand-in for the maker's stateful view (Welletec.Avalonia.StatefulView): a content control that shows a busy
// indicator while it loads, its content when ready, and an error description when loading failed.
using Avalonia;
using Avalonia.Controls;

namespace Welletec.Avalonia;

/// <summary>Представление с состоянием загрузки.</summary>
public class StatefulView : ContentControl
{
	public static readonly StyledProperty<StatefulViewState> StateProperty =
		AvaloniaProperty.Register<StatefulView, StatefulViewState>(nameof(State));

	public static readonly StyledProperty<string?> StateDescriptionProperty =
		AvaloniaProperty.Register<StatefulView, string?>(nameof(StateDescription));

	/// <summary>Состояние представления.</summary>
	public StatefulViewState State
	{
		get => GetValue(StateProperty);
		set => SetValue(StateProperty, value);
	}

	/// <summary>Описание состояния (текст ошибки).</summary>
	public string? StateDescription
	{
		get => GetValue(StateDescriptionProperty);
		set => SetValue(StateDescriptionProperty, value);
	}

	protected override Type StyleKeyOverride => typeof(StatefulView);
}
