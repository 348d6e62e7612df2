using System.Globalization;
using Avalonia.Data.Converters;

namespace Welletec.Calculations.UI;

/// <summary>
/// Переводит логическое значение в индекс элемента списка "Да" (0) / "Нет" (1) и обратно.
/// </summary>
public class BoolToIndexConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is true ? 0 : 1;
    }

    /// <inheritdoc/>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is 0;
    }
}
