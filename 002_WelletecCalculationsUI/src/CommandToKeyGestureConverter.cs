using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Input;

namespace Welletec.Calculations.UI;

/// <summary>
/// Возвращает сочетание клавиш команды (<see cref="RelayCommand.GestureKey"/> и <see cref="RelayCommand.GestureModifier"/>).
/// </summary>
public class CommandToKeyGestureConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is RelayCommand command && command.GestureKey is Key key && key != Key.None)
            return new KeyGesture(key, command.GestureModifier);

        return null;
    }

    /// <inheritdoc/>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
