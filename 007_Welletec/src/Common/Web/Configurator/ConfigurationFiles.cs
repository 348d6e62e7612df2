using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Welletec.Common.Web.Configurator;

/// <summary>
/// Resolves once, in the static constructor, the full path of the configurator settings file, which
/// depends on the operating system.
/// </summary>
internal static class ConfigurationFiles
{
    public const string CONFIG_FILE_NAME = "Configurator.config";

    public static readonly FileInfo Config;

    static ConfigurationFiles()
    {
        string configFolder;
        // Any platform other than Windows falls back to the fixed path /etc/welletec/cas.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            // Данные программы размещаются в CommonApplicationData
            configFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "WELLETEC", "CAS"
            );
        }

        else
        {
            // Для Linux
            configFolder = Path.Combine($"{Path.DirectorySeparatorChar}etc", "welletec", "cas");
        }


        // Конфигурационный файл загружается из папки, где размещаются данные программы
        Config = new(Path.Combine(configFolder, CONFIG_FILE_NAME));
    }
}
