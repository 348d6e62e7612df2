/*
 * Edits the ordered value list of an int, double or string list restriction. Each value in
 * Restriction has an EnumerableItem at the same index in _Items, and each add, remove and move
 * changes both lists at matching positions. The commands act on the selected items. Selection
 * changes refresh the commands. A change notification named "Item" is raised when an item leaves
 * edit mode and on each removal.
 */
namespace Welletec.Calculations.UI;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

using Welletec.Avalonia;
using Welletec.Extensions;

using global::Avalonia.Input;

internal class EnumerableRestrictionViewModel<T> : EnumerableRestrictionViewModelBase
where T : IEquatable<T>
{
    private readonly ObservableCollection<EnumerableItem<T>> _Items = [];

    private readonly RelayCommand _AddCommand;
    private readonly RelayCommand _EditCommand;
    private readonly RelayCommand _RemoveCommand;
    private readonly RelayCommand _MoveDownCommand;
    private readonly RelayCommand _MoveUpCommand;

    /// <summary>
    /// A static constructor runs once for each closed generic type. Any other T therefore fails on
    /// first use with a TypeInitializationException that wraps this exception.
    /// </summary>
    static EnumerableRestrictionViewModel()
    {
        var t = typeof(T);
        if (t != typeof(int) && t != typeof(double) && t != typeof(string))
        {
            throw new GenericArgumentException("Unsupported generic argument type: " + t.Name);
        }
    }

    public EnumerableRestrictionViewModel(ParameterEnumerableRestriction<T> data)
    {
        Restriction = data ?? throw new ArgumentNullException(nameof(data));

        // Items are built from the values already in data, and each one is subscribed so that its
        // selection and editing changes reach OnItemPropertyChanged.
        foreach (var value in data)
        {
            EnumerableItem<T> newItem = new(value, this);
            newItem.PropertyChanged += OnItemPropertyChanged;
            _Items.Add(newItem);
        }

        _AddCommand = CreateCommand(_ => AddElement(), _ => true);
        _AddCommand.GestureKey = Key.N;
        _AddCommand.GestureModifier = KeyModifiers.Control;

        _EditCommand = CreateCommand(_ => EditElement(), _ => CanEditElement());
        _EditCommand.GestureKey = Key.F3;

        _RemoveCommand = CreateCommand(_ => RemoveElement(), _ => CanRemoveElement());
        _RemoveCommand.GestureKey = Key.Delete;

        _MoveDownCommand = CreateCommand(_ => MoveElementDown(), _ => CanMoveElementDown());
        _MoveDownCommand.GestureKey = Key.Down;
        _MoveDownCommand.GestureModifier = KeyModifiers.Control;

        _MoveUpCommand = CreateCommand(_ => MoveElementUp(), _ => CanMoveElementUp());
        _MoveUpCommand.GestureKey = Key.Up;
        _MoveUpCommand.GestureModifier = KeyModifiers.Control;
    }

    ~EnumerableRestrictionViewModel()
    {
        foreach (var item in _Items)
        {
            item.PropertyChanged -= OnItemPropertyChanged;
        }
    }

    /// <summary>
    /// Types supported by this viewmodel.
    /// </summary>
    public enum SupportedGenericType
    {
        Unknown,
        Int,
        Double,
        String
    }

    public ParameterEnumerableRestriction<T> Restriction { get; }

    public override IEnumerable<EnumerableItemBase> Items => _Items;

    /// <summary>
    /// Gets the generic type of the viewmodel.
    /// </summary>
    public SupportedGenericType GenericType
    {
        get
        {
            if (typeof(T) == typeof(int))
            {
                return SupportedGenericType.Int;
            }
            else if (typeof(T) == typeof(double))
            {
                return SupportedGenericType.Double;
            }
            else if (typeof(T) == typeof(string))
            {
                return SupportedGenericType.String;
            }

            return SupportedGenericType.Unknown;
        }
    }

    public override ICommand AddCommand => _AddCommand;

    public override ICommand EditCommand => _EditCommand;

    public override ICommand RemoveCommand => _RemoveCommand;

    public override ICommand MoveDownCommand => _MoveDownCommand;

    public override ICommand MoveUpCommand => _MoveUpCommand;

    public override void Move(EnumerableItemBase movingItem, EnumerableItemBase? targetItem)
    {
        // Items of another element type become null through these casts. A wrong moving item
        // throws ArgumentNullException, and a wrong or null target sends the item to the end.
        Move(movingItem as EnumerableItem<T>, targetItem as EnumerableItem<T>);
    }

    private void AddElement()
    {
        // The default is 0 for int and double and null for string. It goes into Restriction first,
        // because the EnumerableItem constructor throws unless the value is already there.
        T newValue = default!;
        Restriction.Add(newValue);

        foreach (var item in _Items)
        {
            item.IsSelected = false;
            item.IsEditing = false;
        }

        // IsSelected must come before IsEditing, because IsEditing stores false while the item is
        // unselected.
        EnumerableItem<T> newItem = new(newValue, this)
        {
            IsSelected = true,
            IsEditing = true
        };
        newItem.PropertyChanged += OnItemPropertyChanged;
        _Items.Add(newItem);
    }

    private void OnItemPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(EnumerableItemBase.IsSelected))
        {
            UpdateCommands();
        }

        // "Item" is raised only when editing ends, not when it starts.
        if (e.PropertyName == nameof(EnumerableItemBase.IsEditing) && sender is EnumerableItem<T> sentItem)
        {
            if (sentItem.IsEditing == false)
            {
                OnPropertyChanged("Item");
            }
        }
    }

    private bool CanEditElement()
    {
        // Editing needs exactly one selected item. EditElement then ends editing on all items and
        // starts it on that one.
        return Items.Count(item => item.IsSelected) == 1;
    }

    private void EditElement()
    {
        var selectedItem = Items.FirstOrDefault(item => item.IsSelected);
        if (selectedItem is null)
        {
            return;
        }

        foreach (var item in Items)
        {
            item.IsEditing = false;
        }

        selectedItem.IsEditing = true;
    }

    private bool CanRemoveElement()
    {
        return _Items.Any(item => item.IsSelected);
    }

    private void RemoveElement()
    {
        var selectedItems = _Items.Where(item => item.IsSelected).ToList();

        foreach (var item in selectedItems)
        {
            // Before the last selected item is removed, the neighbour returned by
            // NextOrPreviousOrDefault is selected. That lookup happens after the earlier selected
            // items have already been removed.
            if (item == selectedItems[^1])
            {
                var newSelectedItem = _Items.NextOrPreviousOrDefault(item);
                if (newSelectedItem is not null)
                {
                    newSelectedItem.IsSelected = true;
                }
            }

            item.PropertyChanged -= OnItemPropertyChanged;

            // The index is read before _Items.Remove, so Restriction loses the entry at the same
            // position.
            Restriction.RemoveAt(_Items.IndexOf(item));
            _Items.Remove(item);

            OnPropertyChanged("Item");
        }
    }

    private bool CanMoveElementDown()
    {
        // Moving down needs at least one selected item, and the lowest selected item must not
        // already be last.
        return _Items.Any(item => item.IsSelected) && _Items[^1] != _Items.LastOrDefault(item => item.IsSelected);
    }

    private void MoveElementDown()
    {
        if (!_Items.Any(item => item.IsSelected))
        {
            return;
        }

        // Selected items move bottom-up. Example: [a, b, c, d] with b and c selected. First c
        // moves to d's index, giving [a, b, d, c]. Then b moves to d's index, giving [a, d, b, c].
        var selectedItems = _Items.Where(item => item.IsSelected).ToArray().Reverse();

        if (_Items[^1] != selectedItems.First())
        {
            foreach (var item in selectedItems)
            {
                Move(item, _Items.NextOrDefault(item));
            }

            UpdateCommands();
        }
    }

    private bool CanMoveElementUp()
    {
        return _Items.Any(item => item.IsSelected) && _Items[0] != _Items.FirstOrDefault(item => item.IsSelected);
    }

    private void MoveElementUp()
    {
        if (!_Items.Any(item => item.IsSelected))
        {
            return;
        }

        // Top-down order mirrors MoveElementDown, so a block such as b, c in [a, b, c, d] moves up
        // together to [b, c, a, d].
        var selectedItems = _Items.Where(item => item.IsSelected).ToList();

        if (_Items[0] != selectedItems[0])
        {
            foreach (var item in selectedItems)
            {
                Move(item, _Items.PreviousOrDefault(item));
            }

            UpdateCommands();
        }
    }

    private void Move(EnumerableItem<T>? movingItem, EnumerableItem<T>? targetItem)
    {
        if (movingItem is null)
        {
            throw new ArgumentNullException(nameof(movingItem));
        }

        if (!_Items.Contains(movingItem))
        {
            throw new ArgumentException("Moving item is not contained in items list", nameof(movingItem));
        }

        if (movingItem == targetItem)
        {
            return;
        }

        // With no target, the item goes to the end. Its restriction entry is taken out by the item's
        // index, which is read before _Items.Remove, so an equal value elsewhere stays in place.
        if (targetItem is null)
        {
            Restriction.RemoveAt(_Items.IndexOf(movingItem));
            _Items.Remove(movingItem);

            _Items.Add(movingItem);
            Restriction.Add(movingItem.Value);
        }
        else
        {
            var sourceIndex = _Items.IndexOf(movingItem);
            var targetIndex = _Items.IndexOf(targetItem);

            // Both ObservableCollection.Move and the RemoveAt-then-Insert pair take the entry out
            // at sourceIndex and put it in at targetIndex, so both lists make the same change.
            _Items.Move(sourceIndex, targetIndex);
            Restriction.RemoveAt(sourceIndex);
            Restriction.Insert(targetIndex, movingItem.Value);
        }
    }
}
