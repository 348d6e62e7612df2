using System.Runtime.InteropServices;
using Microsoft.Extensions.Configuration;

namespace Welletec.Calculations.UI;

/// <summary>
/// Настройки редактора, читаемые из его файла настроек.
/// </summary>
internal class Configuration
{
    /// <summary>
    /// Путь к файлу настроек редактора (тот же файл, что обновляет и читает программа редактора).
    /// </summary>
    internal static string FilePath = Path.Combine(RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
        ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WELLETEC", "Calculations")
        : Path.Combine($"{Path.DirectorySeparatorChar}etc", "welletec", "calculations"), "Welletec.Calculations.Editor.config");

    /// <summary>
    /// Адрес общего сервера (аутентификация, комплекты продуктов).
    /// </summary>
    public string CommonServerAddress { get; set; }

    /// <summary>
    /// Настройки интеграции.
    /// </summary>
    public IntegrationOptions Integration { get; set; } = new();

    /// <summary>
    /// Загружает настройки из файла настроек редактора.
    /// </summary>
    /// <returns>Настройки редактора.</returns>
    public static Configuration Load()
    {
        return new ConfigurationBuilder().AddJsonFile(FilePath, false, false).Build().Get<Configuration>();
    }

    /// <summary>
    /// Настройки интеграции с внешними приложениями.
    /// </summary>
    public class IntegrationOptions
    {
        /// <summary>
        /// Порт "localhost" сервера.
        /// </summary>
        public int LocalHostPort { get; set; }
    }
}
