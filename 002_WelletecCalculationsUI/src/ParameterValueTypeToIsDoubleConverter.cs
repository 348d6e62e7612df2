using System.Globalization;
using Avalonia.Data.Converters;
using Welletec.Calculations.Web;

namespace Welletec.Calculations.UI;

/// <summary>
/// Возвращает "True", если тип значения параметра - число (<see cref="ParameterValueType.Double"/>).
/// </summary>
public class ParameterValueTypeToIsDoubleConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is ParameterValueType.Double;
    }

    /// <inheritdoc/>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
