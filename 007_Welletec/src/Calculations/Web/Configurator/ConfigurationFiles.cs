/*
 * Computes the machine-wide path of Configurator.config once, in the static constructor. On
 * Windows it lies under the common application data folder. Elsewhere it lies under
 * /etc/welletec/calculations.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Welletec.Calculations.Web.Configurator;

static class ConfigurationFiles
{
    public const string CONFIG_FILE_NAME = "Configurator.config";

    public static readonly FileInfo Config;

    static ConfigurationFiles()
    {
        string dir;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WELLETEC", "Calculations");
        else
            dir = Path.Combine($"{Path.DirectorySeparatorChar}etc", "welletec", "calculations");
        // FileInfo only describes the path, so the file may not exist yet.
        Config = new FileInfo(Path.Combine(dir, CONFIG_FILE_NAME));
    }
}
