using System.Runtime.InteropServices;

namespace Welletec.Calculations.Editor;

/// <summary>
/// Сведения о файлах конфигурации.
/// </summary>
internal static class ConfigurationFiles
{
    #region Публичные константы

    public const string CONFIG_FILE_NAME = "Welletec.Calculations.Editor.config";

    #endregion

    #region Конструкторы

    static ConfigurationFiles()
    {
        string configDirectory;
        // Windows keeps the file under the common application data folder; other systems use
        // /etc/welletec/calculations.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            configDirectory = Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.CommonApplicationData), "WELLETEC", "Calculations");
        else
            configDirectory = Path.Combine($"{Path.DirectorySeparatorChar}etc", "welletec", "calculations");

        // FileInfo caches its state once read, so code that creates the file must call Refresh
        // before checking Exists.
        Config = new FileInfo(Path.Combine(configDirectory, CONFIG_FILE_NAME));
    }

    #endregion

    #region Публичные поля

    /// <summary>
    /// Файл с настройками редактора.
    /// </summary>
    public static readonly FileInfo Config;

    #endregion
}
