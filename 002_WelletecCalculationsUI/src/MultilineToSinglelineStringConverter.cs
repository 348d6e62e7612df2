using System.Globalization;
using System.Text.RegularExpressions;
using Avalonia.Data.Converters;

namespace Welletec.Calculations.UI;

/// <summary>
/// Превращает многострочный текст в однострочный: переводы строк заменяются пробелами.
/// </summary>
public class MultilineToSinglelineStringConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is string text ? Regex.Replace(text, @"\s*\r?\n\s*", " ").Trim() : value;
    }

    /// <inheritdoc/>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
