// Stand-in for the maker's Welletec.Data.Manipulation.OperationState (state of a long-running operation).
namespace Welletec.Data.Manipulation;

/// <summary>Состояние операции.</summary>
public enum OperationState
{
	/// <summary>Готова к запуску.</summary>
	Ready,
	/// <summary>Выполняется.</summary>
	InProgress,
	/// <summary>Завершена.</summary>
	Completed,
	/// <summary>Завершена с ошибкой.</summary>
	Fail,
	/// <summary>Отменена.</summary>
	Cancelled,
	/// <summary>Остановлена.</summary>
	Stopped
}
