using System.Globalization;
using System.Reflection;
using Avalonia.Data.Converters;

namespace Welletec.Calculations.UI;

/// <summary>
/// Возвращает символ элемента перечисления, заданный атрибутом <see cref="SymbolAttribute"/>.
/// </summary>
public class EnumItemToSymbolConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not Enum item)
            return null;

        return item.GetType().GetField(item.ToString())?.GetCustomAttribute<SymbolAttribute>()?.Symbol.ToString();
    }

    /// <inheritdoc/>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
