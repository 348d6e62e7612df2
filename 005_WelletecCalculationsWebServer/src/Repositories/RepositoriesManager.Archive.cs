/*
 * Exports and imports the whole content of a repository as one indented JSON file. Export loads
 * the four entity sets without tracking into a RepositoryArchive and serializes it. Import reads
 * that file, then in one transaction deletes the existing rows and adds the archived ones.
 * Metadata rows, including the version, are neither written nor replaced. The shared options drop
 * navigation properties, so each row is written as its columns only.
 */
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Microsoft.EntityFrameworkCore;
using Welletec.Calculations.Web.Server.Repositories.Entities;
using Welletec.Data;

namespace Welletec.Calculations.Web.Server.Repositories;

/// <summary>
/// Архив хранилища: все строки расчётов, параметров, требований и таблиц в одном файле JSON.
/// </summary>
internal static partial class RepositoriesManager
{
	/// <summary>
	/// Web defaults give camelCase names and case-insensitive reading. Export and import must
	/// therefore use these same options.
	/// </summary>
	private static readonly JsonSerializerOptions _ArchiveOptions = new(JsonSerializerDefaults.Web)
	{
		WriteIndented = true,
		// В архив попадают только столбцы: навигационные свойства сущностей не пишутся.
		TypeInfoResolver = new DefaultJsonTypeInfoResolver
		{
			Modifiers =
			{
				info =>
				{
					// Only entity types are trimmed. RepositoryArchive lives in another namespace,
					// so its own lists are still written.
					if (info.Type.Namespace != typeof(Calculation).Namespace)
						return;

					foreach (var property in info.Properties)
					{
						// This drops Parent and Calculation, plus every List<> property such as
						// Children, Parameters and Requirements. Any future List<> property on an
						// entity would be dropped too, even one stored as a column.
						if (property.PropertyType == typeof(Calculation) || property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
							property.ShouldSerialize = (_, _) => false;
					}
				}
			}
		}
	};

	/// <summary> Выгрузить все строки хранилища в файл архива (file://путь) </summary>
	public static void ExportRepository(RepositoryLocation location, RepositoryLocation file, IProgress<string> progress)
	{
		using var repository = Repository.Create(location);
		// All rows of the four sets are held in memory at once before anything is written.
		var archive = new RepositoryArchive
		{
			Calculations = repository.Calculations.AsNoTracking().ToList(),
			Parameters = repository.Parameters.AsNoTracking().ToList(),
			Requirements = repository.Requirements.AsNoTracking().ToList(),
			Tables = repository.Tables.AsNoTracking().ToList(),
		};

		// File.Create overwrites an existing file at the path given by file.Parameters.
		using (var stream = File.Create(file.Parameters))
			JsonSerializer.Serialize(stream, archive, _ArchiveOptions);

		progress?.Report(archive.Describe("Выгружено"));
	}

	/// <summary> Заменить все строки хранилища строками из файла архива (file://путь) </summary>
	public static void ImportRepository(RepositoryLocation location, RepositoryLocation file, IProgress<string> progress)
	{
		RepositoryArchive archive;
		using (var stream = File.OpenRead(file.Parameters))
			archive = JsonSerializer.Deserialize<RepositoryArchive>(stream, _ArchiveOptions);

		// If anything throws before Commit, disposing the uncommitted transaction rolls back both
		// the deletes and the inserts.
		using var repository = Repository.Create(location);
		using var transaction = repository.Database.BeginTransaction();

		// Корневые расчёты удаляются со своими поддеревьями (триггер), параметрами и требованиями.
		repository.Parameters.ExecuteDelete();
		// ExecuteDelete runs its SQL immediately, bypassing the change tracker, but still inside
		// the open transaction.
		repository.Requirements.ExecuteDelete();
		// Only rows with a null ParentId are deleted directly, and the provider's trigger removes
		// their descendants. The root calculation is deleted too, so the archive has to supply it
		// again.
		repository.Calculations.Where(calculation => calculation.ParentId == null).ExecuteDelete();
		repository.Tables.ExecuteDelete();

		// Archived rows keep their Ids, so parent links and the root Id stay valid after the
		// import.
		repository.Calculations.AddRange(archive.Calculations);
		repository.Parameters.AddRange(archive.Parameters);
		repository.Requirements.AddRange(archive.Requirements);
		repository.Tables.AddRange(archive.Tables);
		// All inserts go out in a single SaveChanges, and nothing is visible to others until
		// Commit.
		repository.SaveChanges();
		transaction.Commit();

		progress?.Report(archive.Describe("Загружено"));
	}

	private sealed class RepositoryArchive
	{
		public List<Calculation> Calculations { get; set; } = [];
		public List<Parameter> Parameters { get; set; } = [];
		public List<Requirement> Requirements { get; set; } = [];
		public List<Table> Tables { get; set; } = [];

		/// <summary>
		/// With no rows anywhere, this reports zero for each of the four counts.
		/// </summary>
		public string Describe(string action) =>
			$"{action}: расчётов {Calculations.Count}, параметров {Parameters.Count}, требований {Requirements.Count}, таблиц {Tables.Count}.";
	}
}
