using System.Globalization;
using Avalonia.Data.Converters;

namespace Welletec.Calculations.UI;

/// <summary>
/// Возвращает "True", если значение перечисления совпадает с именем, заданным параметром конвертера.
/// </summary>
public class EnumToBoolConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is Enum && value.ToString() == parameter?.ToString();
    }

    /// <inheritdoc/>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
