/*
 * Wraps a ParameterSingleRestriction<T> as an editable Value and writes each change through to it,
 * so the wrapped restriction always holds the current value. T is limited to double, string or
 * bool.
 */
namespace Welletec.Calculations.UI;

internal class SingleRestrictionViewModel<T> : ViewModelBase
    where T : IComparable, IEquatable<T>
{
    private readonly ParameterSingleRestriction<T> _Data;
    private T _CurrentValue;

    /// <summary>
    /// This runs once for each closed type, so any other T fails the first time that type is used.
    /// </summary>
    static SingleRestrictionViewModel()
    {
        var type = typeof(T);
        if (type != typeof(double) && type != typeof(string) && type != typeof(bool))
        {
            throw new GenericArgumentException("Unsupported generic argument type: " + type.Name);
        }
    }

    public SingleRestrictionViewModel(ParameterSingleRestriction<T> data)
    {
        _Data = data ?? throw new ArgumentNullException(nameof(data));
        _CurrentValue = data.Value;
    }

    public T Value
    {
        get => _CurrentValue;
        set
        {
            if (EqualityComparer<T>.Default.Equals(value, _CurrentValue)) return;

            SetFieldAndUpdateCommands(ref _CurrentValue, value);
            _Data.Value = value;
        }
    }
}
