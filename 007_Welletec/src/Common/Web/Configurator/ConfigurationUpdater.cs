/*
 * Makes sure the configurator's settings file exists before it is read. It creates the file's
 * folder if needed and copies a default file from the application directory when the settings file
 * is absent; an existing file is left untouched.
 */
using System;
using System.IO;

namespace Welletec.Common.Web.Configurator;

internal static class ConfigurationUpdater
{
	public static void Update()
	{
        var folder = ConfigurationFiles.Config.DirectoryName;

        if (Directory.Exists(folder) == false)
            Directory.CreateDirectory(folder);

        if (ConfigurationFiles.Config.Exists)
            return;

        // Файл с настройками создается, если файл не найден
        var sourceFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationFiles.CONFIG_FILE_NAME);

        if (File.Exists(sourceFile))
            File.Copy(sourceFile, ConfigurationFiles.Config.FullName);

        // Refresh is needed because FileInfo caches Exists.
        ConfigurationFiles.Config.Refresh();
        if (ConfigurationFiles.Config.Exists == false)
            throw new InvalidOperationException("Не удалось создать файл с настройками конфигуратора.");
    }
}
