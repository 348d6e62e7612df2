/*
 * Shared state of one list-restriction entry: its value, its owner, and its selection and editing
 * flags. Editing only holds while selected. IsEditing stores false unless IsSelected is true, and
 * clearing IsSelected clears IsEditing.
 */
namespace Welletec.Calculations.UI;

using System;

internal abstract class EnumerableItemBase : ViewModelBase
{
    private bool _IsEditing;
    private bool _IsSelected;

    protected EnumerableItemBase(object value, EnumerableRestrictionViewModelBase owner)
    {
        ArgumentNullException.ThrowIfNull(owner, nameof(owner));

        Value = value;
        Owner = owner;
    }

    public virtual string DisplayValue => Value?.ToString() ?? string.Empty;

    public EnumerableRestrictionViewModelBase Owner { get; }

    public object? Value { get; protected set; }

    public bool IsSelected
    {
        get => _IsSelected;
        set
        {
            SetFieldAndUpdateCommands(ref _IsSelected, value);
            IsEditing = IsEditing && value;
        }
    }

    public virtual bool IsEditing
    {
        get => _IsEditing;
        set => SetFieldAndUpdateCommands(ref _IsEditing, IsSelected && value);
    }
}
