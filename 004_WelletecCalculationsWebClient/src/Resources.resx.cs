using System.Globalization;
using System.Resources;

namespace Welletec.Calculations.Web.Client;

/// <summary>
/// Класс для повседневных действий с файлом ресурсов.
/// </summary>
public static class Resources
{
    /// <summary>
    /// Created lazily on first access; two threads racing may each create one, and the last
    /// assignment wins.
    /// </summary>
    private static ResourceManager? _ResourceManager;

    /// <summary>
    /// Устанавливает или возвращает используемый по умолчанию <see cref="CultureInfo"/> для класса <see cref="Resources"/>.
    /// </summary>
    internal static CultureInfo? Culture { get; set; }

    /// <summary>
    /// Возвращает <see cref="ResourceManager"/>, обслуживающий данный сборник ресурсов.
    /// </summary>
    public static ResourceManager ResourceManager => _ResourceManager ?? (_ResourceManager = new ResourceManager(typeof(Resources)));

    private static string? GetString(string resourceKey, string? defaultValue = null)
    {
        // A null Culture makes ResourceManager use the current UI culture; a missing key returns
        // defaultValue, which is null unless given.
        return ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;
    }
}
