/*
 * Keeps a document's calculations unique by Id and builds each one from a DTO against the same
 * Document.
 */
using System.Collections.Generic;
using Welletec.Collections;
using Welletec.MatNorm.DataModels;

namespace Welletec.MatNorm;

public sealed class CalculationCollection : ProtectedObservableCollection<Calculation>
{
    internal CalculationCollection(Document doc)
    {
        Document = doc ?? throw new ArgumentNullException(nameof(doc));
    }

    /// <summary>
    /// If the input repeats an Id, the later DTO wins: the earlier calculation is removed and the
    /// new one is appended at the end.
    /// </summary>
    internal CalculationCollection(IEnumerable<CalculationDto> data, Document doc) : this(doc)
    {
        ArgumentNullException.ThrowIfNull(data, nameof(data));

        foreach (var item in data)
        {
            var calc = new Calculation(item, doc);

            if (Contains(calc.Id))
            {
                Remove(this.First(item => item.Id == calc.Id));
            }

            base.Add(calc);
        }
    }

    public Document Document { get; }

    /// <summary>
    /// Searches linearly and returns null when the Id is absent.
    /// </summary>
    public Calculation this[Guid id]
    {
        get
        {
            return this.FirstOrDefault(item => item.Id == id);
        }
    }

    /// <summary>
    /// Throws DuplicatedItemException instead of replacing the entry, unlike the loading
    /// constructor.
    /// </summary>
    public Calculation Add(CalculationDto data)
    {
        if (Contains(data.Id))
        {
            throw new DuplicatedItemException();
        }

        var calc = new Calculation(data, Document);
        base.Add(calc);

        return calc;
    }

    public bool Contains(Guid id)
    {
        return this.FirstOrDefault(item => item.Id == id) != null;
    }

    public new bool Remove(Calculation item)
    {
        return base.Remove(item);
    }
}
