using Welletec.Data.Manipulation;

namespace Welletec.Calculations.Web.Server;

/// <summary> Операция обслуживания справочника </summary>
internal interface IOperation
{
	/// <summary> Идентификатор </summary>
	Guid Id { get; }

	/// <summary> Наименование </summary>
	string Name { get; }

	/// <summary> Состояние </summary>
	OperationState State { get; }

	/// <summary> Группа операции </summary>
	IOperationGroup Group { get; }

	/// <summary> Запустить операцию в фоне; контекст освобождается по её завершении </summary>
	void Start(OperationExecutionContext context);

	/// <summary> Остановить операцию </summary>
	void Stop();

	/// <summary> Создать модель </summary>
	OperationDto ToDto();
}

/// <summary>
/// Основа операции: запускает <see cref="Execute"/> в фоне с возможностью отмены, хранит шаги.
/// </summary>
internal abstract class OperationBase : IOperation
{
	private Task? _Task;
	private CancellationTokenSource? _Cancellation;

	public abstract Guid Id { get; }
	public abstract string Name { get; }
	public abstract OperationState State { get; }
	public abstract IOperationGroup Group { get; }

	/// <summary> Шаги операции </summary>
	protected List<OperationStep> Steps { get; } = [];

	/// <summary> Выполнить операцию </summary>
	protected abstract Task Execute(OperationExecutionContext context, CancellationToken cancellationToken);

	/// <summary> Состояние фоновой задачи: выполняется или нет </summary>
	protected OperationState GetTaskState() => _Task is { IsCompleted: false } ? OperationState.InProgress : OperationState.Ready;

	public void Start(OperationExecutionContext context)
	{
		var cancellation = new CancellationTokenSource();
		Task task;

		try
		{
			// Execute checks the state before its first await, so a second start is refused here, synchronously.
			task = Execute(context, cancellation.Token);
		}
		catch
		{
			context.Dispose();
			cancellation.Dispose();
			throw;
		}

		_Cancellation = cancellation;
		_Task = task.ContinueWith(_ => context.Dispose(), TaskScheduler.Default);
	}

	public void Stop() => _Cancellation?.Cancel();

	public OperationDto ToDto() => new()
	{
		Id = Id,
		Name = Name,
		State = State,
		Group = Group.ToDto(),
		Steps = Steps.ConvertAll(step => step.ToDto()),
	};
}
