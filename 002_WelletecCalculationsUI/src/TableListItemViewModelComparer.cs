/*
 * Orders table list items by Name with the invariant culture, ignoring case, so "abc" and "ABC"
 * compare equal. The non-generic overload casts with as, so a null or any other type becomes null
 * and throws ArgumentNullException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Welletec.Calculations.UI;

internal class TableListItemViewModelComparer : IComparer<TableListItemViewModel>, IComparer
{
    /// <inheritdoc/>
    public int Compare(TableListItemViewModel? x, TableListItemViewModel? y)
    {
        ArgumentNullException.ThrowIfNull(x, nameof(x));
        ArgumentNullException.ThrowIfNull(y, nameof(y));
        return string.Compare(x.Name, y.Name, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <inheritdoc/>
    public int Compare(object? x, object? y)
    {
        return Compare(x as TableListItemViewModel, y as TableListItemViewModel);
    }
}
