// Stand-in for the maker's Welletec.ObservableObject (base of observable models); only the members this project calls.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welletec;

/// <summary>Объект, уведомляющий об изменении своих свойств.</summary>
public abstract class ObservableObject : INotifyPropertyChanged
{
	/// <inheritdoc/>
	public event PropertyChangedEventHandler? PropertyChanged;

	/// <summary>Уведомление об изменении свойства.</summary>
	/// <param name="propertyName">Имя изменившегося свойства.</param>
	protected virtual void OnPropertyChanged( [CallerMemberName] string? propertyName = null )
		=> this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
}
