/*
 * Common surface a view uses for any list restriction regardless of element type: its items, five
 * editing commands, and Move for placing an item at another item's position.
 */
namespace Welletec.Calculations.UI;

using System.Collections.Generic;
using System.Windows.Input;

internal abstract class EnumerableRestrictionViewModelBase : ViewModelBase
{
    public abstract IEnumerable<EnumerableItemBase> Items { get; }

    public abstract ICommand AddCommand { get; }

    public abstract ICommand EditCommand { get; }

    public abstract ICommand RemoveCommand { get; }

    public abstract ICommand MoveDownCommand { get; }

    public abstract ICommand MoveUpCommand { get; }
    public abstract void Move(EnumerableItemBase movingItem, EnumerableItemBase? targetItem);
}
