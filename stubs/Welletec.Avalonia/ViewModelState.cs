// Stand-in for the maker's view-model and view state enums (Welletec.Avalonia.ViewModelState, StatefulViewState).
namespace Welletec.Avalonia;

/// <summary>Состояние модели представления.</summary>
public enum ViewModelState
{
	/// <summary>Данные загружаются.</summary>
	Initializing,
	/// <summary>Данные загружены.</summary>
	Normal,
	/// <summary>Загрузка завершилась ошибкой.</summary>
	Error
}

/// <summary>Состояние представления <see cref="StatefulView"/>.</summary>
public enum StatefulViewState
{
	/// <summary>Представление загружается: показывается индикатор занятости.</summary>
	Initializing,
	/// <summary>Показывается содержимое.</summary>
	Normal,
	/// <summary>Показывается описание ошибки.</summary>
	Error
}
