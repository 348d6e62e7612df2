/*
 * Makes sure the machine-wide configurator config exists. It creates the directory, then copies a
 * default Configurator.config from the application base directory if the file is absent.
 */
using System;
using System.IO;

namespace Welletec.Calculations.Web.Configurator;

static class ConfigurationUpdater
{
    public static void Update()
    {
        var dir = ConfigurationFiles.Config.DirectoryName!;
        if (!Directory.Exists(dir))
            Directory.CreateDirectory(dir);

        if (!ConfigurationFiles.Config.Exists)
        {
            var source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationFiles.CONFIG_FILE_NAME);
            if (File.Exists(source))
                File.Copy(source, ConfigurationFiles.Config.FullName);

            // FileInfo caches Exists, so Refresh is needed to see the copied file. When no source
            // file exists, the check below throws.
            ConfigurationFiles.Config.Refresh();

            if (!ConfigurationFiles.Config.Exists)
                throw new InvalidOperationException("Не удалось создать файл с настройками конфигуратора.");
        }
    }
}
