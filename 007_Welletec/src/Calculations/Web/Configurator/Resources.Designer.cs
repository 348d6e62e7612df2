namespace Welletec.Calculations.Web.Configurator;

using System.Globalization;


/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
public static class Resources{
    
    private static global::System.Resources.ResourceManager _ResourceManager;

    /// <summary>
    ///   Overrides the current thread's CurrentUICulture property for all
    ///   resource lookups using this strongly typed resource class.
    /// </summary>
    internal static global::System.Globalization.CultureInfo Culture { get; set; }

    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    public static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if ((_ResourceManager == null))
            {
                _ResourceManager = new global::System.Resources.ResourceManager(typeof(Resources));
            }
            return _ResourceManager;
        }
    }
    
    static string GetString(string resourceKey, string defaultValue = null) =>
        ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;

    
    /// <summary>
    ///   Looks up a localized string similar to Server configuration utility.
    /// </summary>
    public static string ServerConfigurationUtility => GetString("ServerConfigurationUtility", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Performs database update.
    /// </summary>
    public static string PerformsDatabaseUpdate => GetString("PerformsDatabaseUpdate", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Full path to server config file (JSON format).
    /// </summary>
    public static string FullPathToServerConfigFile => GetString("FullPathToServerConfigFile", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Location of database.
    /// </summary>
    public static string DatabaseLocation => GetString("DatabaseLocation", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Failed to update database..
    /// </summary>
    public static string FailedToUpdateDatabase => GetString("FailedToUpdateDatabase", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Performs database creation.
    /// </summary>
    public static string PerformsDatabaseCreation => GetString("PerformsDatabaseCreation", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Failed to create database..
    /// </summary>
    public static string FailedToCreateDatabse => GetString("FailedToCreateDatabse", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Command parameters are not set..
    /// </summary>
    public static string CommandParametersAreNotSet => GetString("CommandParametersAreNotSet", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Database has been updated..
    /// </summary>
    public static string DatabaseHasBeenUpdated => GetString("DatabaseHasBeenUpdated", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Database has been created..
    /// </summary>
    public static string DatabaseHasBeenCreated => GetString("DatabaseHasBeenCreated", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Full path to database archive file.
    /// </summary>
    public static string FullPathToDatabaseArchiveFile => GetString("FullPathToDatabaseArchiveFile", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Database archive file not found..
    /// </summary>
    public static string DatabaseArchiveFileNotFound => GetString("DatabaseArchiveFileNotFound", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Performs database export.
    /// </summary>
    public static string PerformsDatabaseExport => GetString("PerformsDatabaseExport", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Database has been exported..
    /// </summary>
    public static string DatabaseHasBeenExported => GetString("DatabaseHasBeenExported", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Failed to export database..
    /// </summary>
    public static string FailedToExportDatabse => GetString("FailedToExportDatabse", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Performs database import.
    /// </summary>
    public static string PerformsDatabaseImport => GetString("PerformsDatabaseImport", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Database has been imported..
    /// </summary>
    public static string DatabaseHasBeenImported => GetString("DatabaseHasBeenImported", string.Empty);

    
    /// <summary>
    ///   Looks up a localized string similar to Failed to import database..
    /// </summary>
    public static string FailedToImportDatabse => GetString("FailedToImportDatabse", string.Empty);
}
