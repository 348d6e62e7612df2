/*
 * One entry of a list restriction. Its position in Owner.Items matches the position of its value
 * in Owner.Restriction, and setting Value rewrites that position.
 */
namespace Welletec.Calculations.UI;

using System;
using System.Collections.Generic;
using System.Globalization;

using Welletec.Extensions;

internal class EnumerableItem<T> : EnumerableItemBase
where T : IEquatable<T>
{
    public EnumerableItem(T value, EnumerableRestrictionViewModel<T> owner)
        : base(value, owner)
    {
        ArgumentNullException.ThrowIfNull(owner, nameof(owner));
        // Callers must add the value to the restriction before creating its item.
        if (!owner.Restriction.Contains(value))
        {
            throw new ArgumentException("Restriction does not contain value", nameof(value));
        }

        base.Value = value;
    }

    public new EnumerableRestrictionViewModel<T>? Owner => base.Owner as EnumerableRestrictionViewModel<T>;

    /// <inheritdoc/>
    public override string DisplayValue
    {
        get
        {
            if (Value is null)
            {
                return string.Empty;
            }

            if (typeof(T) == typeof(double))
            {
                return ((double)(object)Value).ToLongString(CultureInfo.CurrentUICulture);
            }

            return Value.ToString()!;
        }
    }

    public new T Value
    {
        get => (T)base.Value!;
        set
        {
            if (EqualityComparer<T>.Default.Equals(value, Value))
            {
                return;
            }

            ClearValidationErrors(nameof(Value));

            // Example: with Restriction [1, 2, 3] and this item at index 1 going from 2 to 5,
            // RemoveAt(1) gives [1, 3] and Insert(1, 5) gives [1, 5, 3]. The position comes from
            // Owner.Items, so an equal value elsewhere is untouched.
            var valueToRemove = Value;

            base.Value = value;

            if (Owner!.Restriction.Contains(valueToRemove))
            {
                Owner.Restriction.RemoveAt(Owner.Items.IndexOf(this));
            }

            Owner.Restriction.Insert(Owner.Items.IndexOf(this), value);

            OnPropertyChanged(nameof(Value));
        }
    }
}
