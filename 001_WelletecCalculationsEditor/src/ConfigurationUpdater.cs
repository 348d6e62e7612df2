/*
 * Makes sure the editor's settings file exists, creating its folder and, when the file is missing,
 * copying the sample file kept beside the executable; it throws if no file results.
 */
namespace Welletec.Calculations.Editor;

/// <summary>
/// Обновляет конфигурационные файлы редактора.
/// </summary>
internal static class ConfigurationUpdater
{
    #region Публичные методы

    /// <summary>
    /// Обновляет конфигурационные файлы редактора.
    /// </summary>
    /// <exception cref="InvalidOperationException">Файл конфигурации не найден.</exception>
    public static void Update()
    {
        string configDirectory = ConfigurationFiles.Config.DirectoryName!;
        if (!Directory.Exists(configDirectory))
            Directory.CreateDirectory(configDirectory);

        if (!ConfigurationFiles.Config.Exists)
        {
            string sampleConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFiles.CONFIG_FILE_NAME);
            // Runs only when the target is absent, so existing settings are never overwritten.
            if (File.Exists(sampleConfigPath))
                File.Copy(sampleConfigPath, ConfigurationFiles.Config.FullName);

            // FileInfo caches Exists, so without Refresh the check below would still report false
            // after a successful copy.
            ConfigurationFiles.Config.Refresh();
            if (!ConfigurationFiles.Config.Exists)
                throw new InvalidOperationException("Не удалось создать файл с настройками редактора.");
        }
    }

    #endregion
}
