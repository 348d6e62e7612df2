/*
 * Finds and loads assemblies from a list of probing folders when normal resolution fails. The
 * folder list lives in AppDomain data under a fixed key, so every copy of this class in the domain
 * reads and extends the same list. The static constructor seeds that list with defaults and adds
 * the common library folder to the process PATH. Activate hooks AssemblyResolve. The handler,
 * GetAssembly and GetAssemblyPath all walk the folders in list order and stop at the first hit, so
 * folders added later have the lowest priority.
 */
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Welletec;

/// <summary>
/// Resolver for assemblies located in different directories
/// </summary>
internal static class AssemblyResolver
{
    private const string ACTIVATION_DATA_NAME = "WelletecAssemblyResolverActivated";
    private const string PROBINGPATHS_DATA_NAME = "WelletecAssemblyResolverPaths";

    private const string SYSTEM_PATH = "PATH";

    private static bool _IsActive;

    /// <summary>
    /// Returns early when the list already exists, so a second copy neither replaces the stored
    /// list nor edits PATH again. The first folder whose path contains a separator followed by
    /// "common" or "Common" is chosen; on Windows that is the Commons\net8.0 entry.
    /// </summary>
    static AssemblyResolver()
    {
        if (AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) != null)
        {
            return;
        }

        var paths = GetDefaultPaths();
        AppDomain.CurrentDomain.SetData(PROBINGPATHS_DATA_NAME, paths);

        var commonLibrariesPath = paths.Find(item => item.Contains($@"{Path.DirectorySeparatorChar}common")
                                            || item.Contains($@"{Path.DirectorySeparatorChar}Common"));
        var path = Environment.GetEnvironmentVariable(SYSTEM_PATH) ?? string.Empty;
        // Skipped when the folder is already part of PATH, so repeated initialisation does not
        // grow PATH. The separator is the platform's own (";" on Windows, ":" elsewhere).
        if (!string.IsNullOrEmpty(commonLibrariesPath) && !path.Contains(commonLibrariesPath))
        {
            Environment.SetEnvironmentVariable(SYSTEM_PATH, path + Path.PathSeparator + commonLibrariesPath, EnvironmentVariableTarget.Process);
        }
    }

    /// <summary>
    /// Execute assembly resolution logic
    /// </summary>
    public static void Activate()
    {
        if (_IsActive)
        {
            return;
        }

        // If custom AppDomain was created
        if (AppDomain.CurrentDomain.GetData(ACTIVATION_DATA_NAME) != null)
        {
            // The shared flag shows that a handler is already registered in this domain, so this
            // copy only records itself as active and does not subscribe a second time.
            _IsActive = true;
            return;
        }

        // The shared flag set next is what later copies check before they subscribe.
        AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        AppDomain.CurrentDomain.SetData(ACTIVATION_DATA_NAME, true);
        _IsActive = true;
    }

    /// <summary>
    /// Add assembly probing path
    /// </summary>
    /// <param name="path">Path to an assemblies directory</param>
    public static void AddProbingPath(string path)
    {
        // A missing or differently typed entry is replaced by a fresh default list. The stored
        // list is changed in place, so later lookups that read the same object see the new folder.
        if (AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) is not List<string> paths)
        {
            paths = GetDefaultPaths();
            AppDomain.CurrentDomain.SetData(PROBINGPATHS_DATA_NAME, paths);
        }

        // Empty input and exact, case-sensitive duplicates are ignored; a new folder goes after
        // the defaults.
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        if (paths.Contains(path))
        {
            return;
        }

        paths.Add(path);
    }

    /// <summary>
    /// Load the assembly with the given file name from the probing paths or return null
    /// </summary>
    /// <param name="assemblyFileName">File name of the assembly to find</param>
    public static Assembly GetAssembly(string assemblyFileName)
    {
        if (string.IsNullOrEmpty(assemblyFileName))
        {
            return null;
        }

        // Unlike AddProbingPath, this falls back to the defaults without storing them when the
        // data is missing.
        if (AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) is not List<string> paths)
        {
            paths = GetDefaultPaths();
        }

        foreach (var path in paths)
        {
            // Files that are missing or fail to load are skipped, and the next folder is tried.
            var assembly = TryLoadAssembly(Path.Combine(path, assemblyFileName));
            if (assembly != null)
            {
                return assembly;
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same search order as GetAssembly but only checks that the file exists and never
    /// loads it. Returns null when no folder has the file.
    /// </summary>
    public static string GetAssemblyPath(string assemblyFileName)
    {
        if (string.IsNullOrEmpty(assemblyFileName))
        {
            return null;
        }

        if (AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) is not List<string> paths)
        {
            paths = GetDefaultPaths();
        }

        foreach (var path in paths)
        {
            var p = Path.Combine(path, assemblyFileName);
            if (File.Exists(p))
            {
                return p;
            }
        }

        return null;
    }

    /// <summary>
    /// Order matters because searches stop at the first hit: the executing assembly's folder comes
    /// first, then the folders under the install root.
    /// </summary>
    private static List<string> GetDefaultPaths()
    {
        var result = new List<string>();
        var appPath = Assembly.GetExecutingAssembly().Location;
        if (!string.IsNullOrEmpty(appPath))
        {
            result.Add(Path.GetDirectoryName(appPath));
        }

        // The machine-level variable takes precedence over the process's own.
        var welletecPath = Environment.GetEnvironmentVariable("WELLETEC_INSTALL_PATH", EnvironmentVariableTarget.Machine);
        if (string.IsNullOrEmpty(welletecPath))
        {
            welletecPath = Environment.GetEnvironmentVariable("WELLETEC_INSTALL_PATH");
        }

        if (string.IsNullOrEmpty(welletecPath))
        {
            // Searching for "Commons" directory in the application base directory and its parents
            var searchDirectory = Directory.GetParent(AppContext.BaseDirectory);
            // Walking upward, the first directory that holds a Commons folder (commons outside
            // Windows) becomes the install root. Reaching the top without a hit leaves only the
            // application folder in the list.
            while (searchDirectory != null)
            {
                var commonsPath = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ?
                                    Path.Combine(searchDirectory.FullName, "Commons") :
                                    Path.Combine(searchDirectory.FullName, "commons");
                if (Directory.Exists(commonsPath))
                {
                    welletecPath = searchDirectory.FullName;
                    break;
                }

                searchDirectory = Directory.GetParent(searchDirectory.FullName);
            }

            if (string.IsNullOrEmpty(welletecPath))
            {
                return result;
            }
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            result.Add(Path.Combine(welletecPath, "Commons", "net8.0"));
            // Culture folders are listed under both the full name and the two-letter code, for
            // example de-DE and de.
            result.Add(Path.Combine(welletecPath, "Commons", "net8.0", CultureInfo.CurrentUICulture.Name));
            result.Add(Path.Combine(welletecPath, "Commons", "net8.0", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));
            // Only the subfolder that matches the process bitness is probed.
            if (Environment.Is64BitProcess)
            {
                result.Add(Path.Combine(welletecPath, "Commons", "net8.0", "x64"));
            }
            else
            {
                result.Add(Path.Combine(welletecPath, "Commons", "net8.0", "x86"));
            }

            if (Directory.Exists(Path.Combine(welletecPath, "Commons", "net8.0", "runtimes")))
            {
                if (Environment.Is64BitProcess)
                {
                    result.Add(Path.Combine(welletecPath, "Commons", "net8.0", "runtimes", "win-x64", "native"));
                }
                else
                {
                    result.Add(Path.Combine(welletecPath, "Commons", "net8.0", "runtimes", "win-x86", "native"));
                }
            }

            result.Add(Path.Combine(welletecPath, @"Polynom\Bin\Client\net8.0"));
            result.Add(Path.Combine(welletecPath, @"Polynom\Bin\Client\net8.0", CultureInfo.CurrentUICulture.Name));
            result.Add(Path.Combine(welletecPath, @"Polynom\Bin\Client\net8.0", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));
            result.Add(Path.Combine(welletecPath, @"Vertical"));
        }
        else
        {
            // Outside Windows, both the commons and Commons variants are listed because file names
            // may be case-sensitive there; the lowercase ones are searched first.
            result.Add(Path.Combine(welletecPath, "commons", "net8.0"));
            result.Add(Path.Combine(welletecPath, "commons", "net8.0", CultureInfo.CurrentUICulture.Name));
            result.Add(Path.Combine(welletecPath, "commons", "net8.0", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));

            if (Environment.Is64BitProcess)
            {
                result.Add(Path.Combine(welletecPath, "commons", "net8.0", "x64"));
            }
            else
            {
                result.Add(Path.Combine(welletecPath, "commons", "net8.0", "x86"));
            }
            result.Add(Path.Combine(welletecPath, "Commons", "net8.0"));
            result.Add(Path.Combine(welletecPath, "Commons", "net8.0", CultureInfo.CurrentUICulture.Name));
            result.Add(Path.Combine(welletecPath, "Commons", "net8.0", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));

            if (Environment.Is64BitProcess)
            {
                result.Add(Path.Combine(welletecPath, "Commons", "net8.0", "x64"));
            }
            else
            {
                result.Add(Path.Combine(welletecPath, "Commons", "net8.0", "x86"));
            }
        }

        return result;
    }

    private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
    {
        if (AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) is not List<string> paths)
        {
            paths = GetDefaultPaths();
        }

        var name = new AssemblyName(args.Name);
        var assemblyFile = name.Name + ".dll";

        foreach (var path in paths)
        {
            var assembly = TryLoadAssembly(Path.Combine(path, assemblyFile));
            if (assembly != null)
            {
                return assembly;
            }
        }

        return null;
    }

    /// <summary>
    /// Any exception during loading becomes null, so one file that cannot be loaded does not stop
    /// the search.
    /// </summary>
    private static Assembly TryLoadAssembly(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        try
        {
            if (!File.Exists(path))
            {
                return null;
            }

            return Assembly.LoadFrom(path);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
