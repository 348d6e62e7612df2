/*
 * Holds process-wide values the server shares: fixed role and product Guids, the supported culture
 * names, the header name used for authorization, two JSON serializer option sets and the data and
 * log directory locations. The static constructor fills the options and picks the directories by
 * operating system once, before any member is first used, so every caller sees the same instances.
 */
using System;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Text.Unicode;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Welletec.Calculations.Web.Server;

internal static class Globals
{
	public static readonly Guid AdministratorsRoleId = new("8606E7B8-47E4-4CB6-AA29-F757E03492E8");
	public static readonly Guid MatNormAdministratorsRoleId = new("01AE56B8-0CB3-434F-B090-D0C054F3FE71");
	public static readonly Guid ComplexId = new Guid("2AA1FFD1-5BC9-48B3-9B1A-017A4CF227B3");
	public static readonly Guid LoodsmanId = new Guid("AD4BD229-1559-433D-BC59-3ED93AA68CE3");
	public static readonly Guid PolynomId = new Guid("27188154-5086-4F1D-AE78-B63914F4ACC0");
	public static readonly Guid MatNormId = new Guid("61632E66-61D6-41D3-A99C-C6A5BB05F1C8");

	public static readonly FileInfo ProductDataDirectory;
	public static readonly FileInfo ProductLogsDirectory;
	public static readonly string CommonAuthHeader = "authorization";
	public static readonly string[] SupportedCultures = { "ru", "en", "fa", "zh-hans" };
	public static readonly JsonSerializerOptions DefaultJsonSerializerOptions;
	public static readonly JsonSerializerOptions ConfigJsonSerializerOptions;

	static Globals()
	{
		DefaultJsonSerializerOptions = new JsonSerializerOptions
		{
			Encoder = JavaScriptEncoder.Create(UnicodeRanges.BasicLatin, UnicodeRanges.Cyrillic),
			WriteIndented = true,
		};

		// Relaxed escaping leaves HTML-sensitive and non-ASCII characters unescaped, and the
		// reflection-based resolver is set explicitly so these options can serialize any type
		// without a source-generated context.
		ConfigJsonSerializerOptions = new JsonSerializerOptions
		{
			TypeInfoResolver = new DefaultJsonTypeInfoResolver(),
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			WriteIndented = true,
		};

		string settingsPath;

		// On Windows the data directory is a product folder under the common application data
		// folder; on other platforms it is a product folder under /etc.
		if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
		{
			settingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WELLETEC", "Calculations");
		}
		else
		{
			settingsPath = System.IO.Path.Combine($"{Path.DirectorySeparatorChar}etc", "welletec", "calculations");
		}

		ProductDataDirectory = new FileInfo(settingsPath);

		string logsPath;

		// On Windows the logs sit in a logs subfolder of the data directory, so they follow it;
		// other platforms use a product folder under /var/log.
		if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
		{
			logsPath = Path.Combine(ProductDataDirectory.FullName, "logs");
		}
		else
		{
			logsPath = System.IO.Path.Combine($"{Path.DirectorySeparatorChar}var", "log", "welletec", "calculations");
		}

		ProductLogsDirectory = new FileInfo(logsPath);
	}

	public static string GetCodPath()
	{
		// The machine-level variable wins; when it is null or empty the process environment is
		// read, and an empty string comes back when neither is set, so callers must test for empty
		// rather than null.
		string? codPath = Environment.GetEnvironmentVariable("WELLETEC_COD_PATH", EnvironmentVariableTarget.Machine);

		if (string.IsNullOrEmpty(codPath))
			codPath = Environment.GetEnvironmentVariable("WELLETEC_COD_PATH");

		return codPath ?? string.Empty;
	}
}
