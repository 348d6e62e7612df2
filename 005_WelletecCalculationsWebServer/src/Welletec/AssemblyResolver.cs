/*
 * Finds managed assemblies and native libraries outside the application folder using an ordered
 * list of probing directories. The list and the activation flag are kept in AppDomain data rather
 * than in static fields, so any code reading the same keys sees the same state. The static
 * constructor seeds the list with default paths and appends the first commons-like path to the
 * process PATH. Activate hooks AssemblyResolve once, after which each unresolved name is tried as
 * "Name.dll" in every probing directory in order. AddProbingPath extends the list, and GetAssembly
 * and GetAssemblyPath search it the same way on demand.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using static System.Environment;

namespace Welletec
{
	/// <summary> Ассамблер </summary>
	internal static class AssemblyResolver
	{
		/// <summary> Имя свойства источника данных для активации AssemblyResolver </summary>
		private const string ACTIVATION_DATA_NAME = "WelletecAssemblyResolverActivated";

		/// <summary> Имя свойства источника данных для пути к сборкам </summary>
		private const string PROBINGPATHS_DATA_NAME = "WelletecAssemblyResolverPaths";

		/// <summary> Путь для поиска библиотек, добавляемый в переменную окружения PATH для нативных библиотек </summary>
		private const string SYSTEM_PATH = "PATH";

		private static bool _IsActive;


		/// <summary> Конструктор класса </summary>
		static AssemblyResolver()
		{
			// Добавляем пути по умолчанию.
			char directorySeparatorChar = Path.DirectorySeparatorChar;
			// If a probing list already exists in the domain, both the seeding and the PATH update
			// are skipped.
			if (AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) != null)
				return;

			List<string> defaultPaths = GetDefaultPaths();
			AppDomain.CurrentDomain.SetData(PROBINGPATHS_DATA_NAME, defaultPaths);

			// Среди путей по умолчанию ищем путь до библиотек и прописываем его в переменную окружения для поиска нативных библиотек.
			string commonsPath = defaultPaths.Find(item => item.Contains($"{directorySeparatorChar}common") || item.Contains($"{directorySeparatorChar}Common"));
			// The match is a substring test on a separator followed by "common" or "Common", so
			// "/opt/app/commons/net8.0" qualifies; Find returns the first match in list order.
			string path = GetEnvironmentVariable(SYSTEM_PATH) ?? string.Empty;
			// The substring test on the whole PATH keeps a repeated run from appending the same
			// entry; the change affects only this process.
			if (!string.IsNullOrEmpty(commonsPath) && !path.Contains(commonsPath))
				SetEnvironmentVariable(SYSTEM_PATH, path + Path.PathSeparator + commonsPath, EnvironmentVariableTarget.Process);
		}

		/// <summary> Активировать ассамблера </summary>
		public static void Activate()
		{
			if (_IsActive)
				return;

			// The domain flag may have been set by another registration, in which case this type
			// only marks itself active and does not attach a second handler.
			if (AppDomain.CurrentDomain.GetData(ACTIVATION_DATA_NAME) != null)
			{
				_IsActive = true;
				return;
			}

			AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
			AppDomain.CurrentDomain.SetData(ACTIVATION_DATA_NAME, true);
			_IsActive = true;
		}

		/// <summary> Добавить путь для поиска сборок </summary>
		public static void AddProbingPath(string path)
		{
			// When the domain entry is missing or holds another type, the default list is created
			// and stored, so later additions land in the shared instance.
			if (!(AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) is List<string> list))
			{
				list = GetDefaultPaths();
				AppDomain.CurrentDomain.SetData(PROBINGPATHS_DATA_NAME, list);
			}

			// Null, empty or duplicate paths are ignored; new paths go last, so they are searched
			// after all defaults.
			if (string.IsNullOrEmpty(path) || list.Contains(path))
				return;

			list.Add(path);
		}

		/// <summary> Получить сборку по имени </summary>
		public static Assembly GetAssembly(string assemblyFileName)
		{
			if (string.IsNullOrEmpty(assemblyFileName))
				return null;

			// Unlike AddProbingPath, this fallback list is not stored back in the domain.
			if (!(AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) is List<string> list))
				list = GetDefaultPaths();

			// Ищем библиотеки последовательно по всем путям.
			foreach (string probingPath in list)
			{
				string path = Path.Combine(probingPath, assemblyFileName);
				// TryLoadAssembly turns load failures into null, so a broken file in an early
				// directory does not stop the search in later ones.
				Assembly assembly = TryLoadAssembly(path);
				if (assembly != null)
					return assembly;
			}
			return null;
		}

		/// <summary> Получить путь к лежащей сборке </summary>
		public static string GetAssemblyPath(string assemblyFileName)
		{
			if (string.IsNullOrEmpty(assemblyFileName))
				return null;

			if (!(AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) is List<string> list))
				list = GetDefaultPaths();

			// Ищем библиотеки последовательно по всем путям.
			foreach (string probingPath in list)
			{
				string path = Path.Combine(probingPath, assemblyFileName);
				if (File.Exists(path))
					return path;
			}
			return null;
		}

		/// <summary> Получить список путей по умолчанию </summary>
		private static List<string> GetDefaultPaths()
		{
			// Callers stop at the first hit, so order matters; the executing assembly's directory
			// comes first whenever its Location is non-empty.
			var list = new List<string>();
			// Добавляем путь, где лежит вызывающая сборка
			string currentAssemblyPath = Assembly.GetExecutingAssembly().Location;
			if (!string.IsNullOrEmpty(currentAssemblyPath))
				list.Add(Path.GetDirectoryName(currentAssemblyPath));

			// Добавляем пути где лежат библиотеки.
			var installPath = GetEnvironmentVariable("WELLETEC_INSTALL_PATH", EnvironmentVariableTarget.Machine);
			// The machine-level variable takes precedence; off Windows that read returns null, so
			// the process variable is used.
			if (string.IsNullOrEmpty(installPath))
				installPath = GetEnvironmentVariable("WELLETEC_INSTALL_PATH");

			// Если путь к установке не задан, ищем папку Commons на верхних уровнях.
			if (string.IsNullOrEmpty(installPath))
			{
				// Walks up the directory tree from the application base directory to the root and
				// takes the first ancestor that contains a Commons folder (lowercase commons off
				// Windows) as the install path.
				for (DirectoryInfo parent = Directory.GetParent(AppContext.BaseDirectory); parent != null; parent = Directory.GetParent(parent.FullName))
				{
					string path = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? Path.Combine(parent.FullName, "Commons") : Path.Combine(parent.FullName, "commons");
					if (Directory.Exists(path))
					{
						installPath = parent.FullName;
						break;
					}
				}
				// Если не нашли папку Commons, используем только путь вызывающей сборки.
				if (string.IsNullOrEmpty(installPath))
					return list;
			}

			// For a UI culture of "ru-RU", the culture folders probed are "ru-RU" and then "ru";
			// the bitness folder is x64 or x86 according to Is64BitProcess.
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
			{
				list.Add(Path.Combine(installPath, "Commons", "net8.0"));
				list.Add(Path.Combine(installPath, "Commons", "net8.0", CultureInfo.CurrentUICulture.Name));
				list.Add(Path.Combine(installPath, "Commons", "net8.0", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));
				if (Is64BitProcess)
					list.Add(Path.Combine(installPath, "Commons", "net8.0", "x64"));
				else
					list.Add(Path.Combine(installPath, "Commons", "net8.0", "x86"));

				// The native runtimes folder is added only when the runtimes directory exists,
				// choosing win-x64 or win-x86 by process bitness.
				if (Directory.Exists(Path.Combine(installPath, "Commons", "net8.0", "runtimes")))
				{
					if (Is64BitProcess)
						list.Add(Path.Combine(installPath, "Commons", "net8.0", "runtimes", "win-x64", "native"));
					else
						list.Add(Path.Combine(installPath, "Commons", "net8.0", "runtimes", "win-x86", "native"));
				}

				list.Add(Path.Combine(installPath, @"Polynom\Bin\Client\net8.0"));
				list.Add(Path.Combine(installPath, @"Polynom\Bin\Client\net8.0", CultureInfo.CurrentUICulture.Name));
				list.Add(Path.Combine(installPath, @"Polynom\Bin\Client\net8.0", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));

				list.Add(Path.Combine(installPath, "Vertical"));
			}
			else
			{
				// Off Windows, both the commons and Commons trees are probed because file systems
				// there may be case-sensitive; the lowercase tree is searched first.
				list.Add(Path.Combine(installPath, "commons", "net8.0"));
				list.Add(Path.Combine(installPath, "commons", "net8.0", CultureInfo.CurrentUICulture.Name));
				list.Add(Path.Combine(installPath, "commons", "net8.0", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));
				if (Is64BitProcess)
					list.Add(Path.Combine(installPath, "commons", "net8.0", "x64"));
				else
					list.Add(Path.Combine(installPath, "commons", "net8.0", "x86"));

				list.Add(Path.Combine(installPath, "Commons", "net8.0"));
				list.Add(Path.Combine(installPath, "Commons", "net8.0", CultureInfo.CurrentUICulture.Name));
				list.Add(Path.Combine(installPath, "Commons", "net8.0", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));
				if (Is64BitProcess)
					list.Add(Path.Combine(installPath, "Commons", "net8.0", "x64"));
				else
					list.Add(Path.Combine(installPath, "Commons", "net8.0", "x86"));
			}
			return list;
		}

		private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
		{
			if (!(AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) is List<string> list))
				list = GetDefaultPaths();

			var assemblyName = new AssemblyName(args.Name);
			var assemblyFileName = assemblyName.Name + ".dll";

			foreach (string probingPath in list)
			{
				string path = Path.Combine(probingPath, assemblyFileName);
				Assembly assembly = TryLoadAssembly(path);
				if (assembly != null)
					return assembly;
			}
			return null;
		}

		private static Assembly TryLoadAssembly(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;

			try
			{
				// Any exception from LoadFrom, such as a bad image or a file removed after the
				// Exists check, is turned into null.
				return File.Exists(path) ? Assembly.LoadFrom(path) : null;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
