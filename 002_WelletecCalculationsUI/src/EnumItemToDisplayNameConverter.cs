using System.Globalization;
using System.Reflection;
using Avalonia.Data.Converters;

namespace Welletec.Calculations.UI;

/// <summary>
/// Возвращает отображаемое имя элемента перечисления (атрибут DisplayName), а если его нет - имя элемента.
/// </summary>
public class EnumItemToDisplayNameConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not Enum item)
            return value;

        return item.GetType().GetField(item.ToString())?.GetCustomAttribute<System.ComponentModel.DisplayNameAttribute>()?.DisplayName
            ?? item.ToString();
    }

    /// <inheritdoc/>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
