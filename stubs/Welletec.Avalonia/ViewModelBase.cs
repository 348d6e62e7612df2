// Stand-in for the maker's view-model base (Welletec.Avalonia.ViewModelBase): property change and validation error
// notification, and the commands a view model creates, refreshed together.
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Avalonia.Threading;

namespace Welletec.Avalonia;

/// <summary>Базовый класс модели представления.</summary>
public abstract class ViewModelBase : INotifyPropertyChanged, INotifyDataErrorInfo
{
	private readonly List<RelayCommand> _Commands = [];

	private readonly Dictionary<string, List<string>> _Errors = [];

	public event PropertyChangedEventHandler? PropertyChanged;

	public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

	/// <summary>Признак наличия ошибок проверки значений.</summary>
	public bool HasErrors => _Errors.Count > 0;

	public IEnumerable GetErrors(string? propertyName) =>
		propertyName != null && _Errors.TryGetValue(propertyName, out var errors) ? errors.ToArray() : Array.Empty<string>();

	public void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

	/// <summary>Устанавливает значение поля и сообщает об изменении свойства, если значение изменилось.</summary>
	protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
	{
		if (EqualityComparer<T>.Default.Equals(field, value))
			return false;

		field = value;
		OnPropertyChanged(propertyName);
		return true;
	}

	/// <summary>Передаёт новое значение в <paramref name="setter"/> и сообщает об изменении свойства, если значение изменилось.</summary>
	protected bool SetField<T>(Action<T> setter, T oldValue, T newValue, [CallerMemberName] string? propertyName = null)
	{
		if (EqualityComparer<T>.Default.Equals(oldValue, newValue))
			return false;

		setter(newValue);
		OnPropertyChanged(propertyName);
		return true;
	}

	/// <summary>Устанавливает значение поля и обновляет доступность команд.</summary>
	protected bool SetFieldAndUpdateCommands<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
	{
		if (!SetField(ref field, value, propertyName))
			return false;

		UpdateCommands();
		return true;
	}

	/// <summary>Создаёт асинхронную команду, доступность которой обновляет <see cref="UpdateCommands"/>.</summary>
	protected RelayCommand CreateCommand(Func<object?, Task> execute, Func<object?, bool>? canExecute = null) =>
		Register(new RelayCommand(execute, canExecute));

	/// <summary>Создаёт команду, доступность которой обновляет <see cref="UpdateCommands"/>.</summary>
	protected RelayCommand CreateCommand(Action<object?> execute, Func<object?, bool>? canExecute = null) =>
		Register(new RelayCommand(execute, canExecute));

	/// <summary>Обновляет доступность всех команд модели представления.</summary>
	public void UpdateCommands()
	{
		if (!Dispatcher.UIThread.CheckAccess())
		{
			Dispatcher.UIThread.Post(UpdateCommands);
			return;
		}

		foreach (var command in _Commands)
			command.RaiseCanExecuteChanged();
	}

	/// <summary>Добавляет ошибку проверки значения свойства.</summary>
	protected void AddValidationError(string propertyName, string error)
	{
		if (!_Errors.TryGetValue(propertyName, out var errors))
			_Errors[propertyName] = errors = [];

		if (errors.Contains(error))
			return;

		errors.Add(error);
		OnErrorsChanged(propertyName);
	}

	/// <summary>Удаляет ошибки проверки значения свойства.</summary>
	protected void ClearValidationErrors(string propertyName)
	{
		if (_Errors.Remove(propertyName))
			OnErrorsChanged(propertyName);
	}

	private void OnErrorsChanged(string propertyName)
	{
		ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
		OnPropertyChanged(nameof(HasErrors));
	}

	private RelayCommand Register(RelayCommand command)
	{
		_Commands.Add(command);
		return command;
	}
}
