// Stand-in for the maker's command (Welletec.Avalonia.RelayCommand): a delegate command, synchronous or asynchronous,
// that carries the key gesture the views bind to it.
using System.Windows.Input;
using Avalonia.Input;
using Avalonia.Threading;

namespace Welletec.Avalonia;

/// <summary>Команда, выполняющая делегат.</summary>
public class RelayCommand : ICommand
{
	private readonly Func<object?, Task> _Execute;

	private readonly Func<object?, bool>? _CanExecute;

	public RelayCommand(Func<object?, Task> execute, Func<object?, bool>? canExecute = null)
	{
		_Execute = execute ?? throw new ArgumentNullException(nameof(execute));
		_CanExecute = canExecute;
	}

	public RelayCommand(Action<object?> execute, Func<object?, bool>? canExecute = null)
		: this(ToAsync(execute), canExecute)
	{
	}

	public event EventHandler? CanExecuteChanged;

	/// <summary>Клавиша сочетания, вызывающего команду (<see cref="Key.None"/> — сочетания нет).</summary>
	public Key GestureKey { get; set; }

	/// <summary>Модификаторы сочетания, вызывающего команду.</summary>
	public KeyModifiers GestureModifier { get; set; }

	public bool CanExecute(object? parameter) => _CanExecute?.Invoke(parameter) ?? true;

	public async void Execute(object? parameter)
	{
		if (!CanExecute(parameter))
			return;

		await _Execute(parameter);
	}

	/// <summary>Сообщает об изменении доступности команды.</summary>
	public void RaiseCanExecuteChanged()
	{
		if (Dispatcher.UIThread.CheckAccess())
			CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		else
			Dispatcher.UIThread.Post(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
	}

	private static Func<object?, Task> ToAsync(Action<object?> execute)
	{
		ArgumentNullException.ThrowIfNull(execute);
		return parameter =>
		{
			execute(parameter);
			return Task.CompletedTask;
		};
	}
}
