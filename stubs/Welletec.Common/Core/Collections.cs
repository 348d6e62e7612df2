// Stand-in for the maker's observable collections in Welletec.Collections: a read-only observable list that only derived
// classes change, and a list kept sorted by a comparer.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Welletec.Collections;

/// <summary>Наблюдаемая коллекция, изменять которую могут только производные классы.</summary>
public class ProtectedObservableCollection<T> : ReadOnlyObservableCollection<T>
{
	/// <summary>Создание пустой коллекции.</summary>
	public ProtectedObservableCollection() : base( new ObservableCollection<T>() ) { }

	/// <summary>Событие изменения состава коллекции.</summary>
	public new event NotifyCollectionChangedEventHandler? CollectionChanged
	{
		add => ( (INotifyCollectionChanged)this ).CollectionChanged += value;
		remove => ( (INotifyCollectionChanged)this ).CollectionChanged -= value;
	}

	/// <summary>Добавление элемента в конец коллекции.</summary>
	protected void Add( T item ) => this.Items.Add( item );
	/// <summary>Вставка элемента в указанную позицию.</summary>
	protected void Insert( int index, T item ) => this.Items.Insert( index, item );
	/// <summary>Удаление элемента.</summary>
	protected bool Remove( T item ) => this.Items.Remove( item );
}

/// <summary>Наблюдаемая коллекция, упорядоченная по заданному правилу.</summary>
/// <remarks>При изменении у элемента свойства из <see cref="MonitoredParameters"/> элемент переставляется на свое место.</remarks>
public class SortedObservableCollection<T>( IComparer<T> comparer ) : ObservableCollection<T>
{
	/// <summary>Правило упорядочивания.</summary>
	public IComparer<T> Comparer { get; } = comparer;
	/// <summary>Имена свойств элементов, от которых зависит порядок.</summary>
	public List<string> MonitoredParameters { get; } = [];

	/// <inheritdoc/>
	protected override void InsertItem( int index, T item )
	{
		index = 0;
		while( index < this.Count && this.Comparer.Compare( this[index], item ) <= 0 )
			index++;
		base.InsertItem( index, item );
		if( item is INotifyPropertyChanged observable )
			observable.PropertyChanged += this.OnItemPropertyChanged;
	}

	/// <inheritdoc/>
	protected override void RemoveItem( int index )
	{
		if( this[index] is INotifyPropertyChanged observable )
			observable.PropertyChanged -= this.OnItemPropertyChanged;
		base.RemoveItem( index );
	}

	/// <inheritdoc/>
	protected override void ClearItems()
	{
		foreach( var observable in this.OfType<INotifyPropertyChanged>() )
			observable.PropertyChanged -= this.OnItemPropertyChanged;
		base.ClearItems();
	}

	/// <inheritdoc/>
	protected override void SetItem( int index, T item )
	{
		this.RemoveItem( index );
		this.InsertItem( index, item );
	}

	private void OnItemPropertyChanged( object? sender, PropertyChangedEventArgs e )
	{
		if( sender is not T item || !this.MonitoredParameters.Contains( e.PropertyName ?? string.Empty ) ) return;
		var oldIndex = this.IndexOf( item );
		if( oldIndex < 0 ) return;
		var newIndex = 0;
		for( var i = 0; i < this.Count; i++ )
			if( i != oldIndex && this.Comparer.Compare( this[i], item ) <= 0 )
				newIndex++;
		if( newIndex != oldIndex )
			this.Move( oldIndex, newIndex );
	}
}
