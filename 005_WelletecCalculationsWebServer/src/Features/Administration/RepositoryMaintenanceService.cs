using System.Collections.Concurrent;
using System.Text.Json.Serialization;
using Welletec.Calculations.Web.Server.Repositories;
using Welletec.Data;
using Welletec.Data.Manipulation;
using Welletec.Extensions;

namespace Welletec.Calculations.Web.Server.Features.Administration;

/// <summary> Описание процесса резервного копирования или восстановления хранилища </summary>
public class RepositoryProcessDto
{
	[JsonPropertyName("id")]
	public string Id { get; set; } = string.Empty;

	[JsonPropertyName("state")]
	public OperationState State { get; set; }

	/// <summary> Имя файла архива в каталоге архивов </summary>
	[JsonPropertyName("archive")]
	public string Archive { get; set; } = string.Empty;

	[JsonPropertyName("messages")]
	public List<string> Messages { get; set; } = [];
}

/// <summary>
/// Резервное копирование хранилищ в архивы (тот же формат, что у экспорта и импорта конфигуратора) и восстановление из них.
/// Архивы лежат в каталоге Archives каталога данных продукта; процессы выполняются в фоне.
/// </summary>
internal class RepositoryMaintenanceService(ILogger<RepositoryMaintenanceService> logger)
{
	private readonly ConcurrentDictionary<string, RepositoryProcessDto> _Backups = new();
	private readonly ConcurrentDictionary<string, RepositoryProcessDto> _Restores = new();

	/// <summary> Каталог архивов </summary>
	public static string ArchivesDirectory { get; } = Path.Combine(Globals.ProductDataDirectory.FullName, "Archives");

	public List<string> GetArchives() => System.IO.Directory.Exists(ArchivesDirectory)
		? System.IO.Directory.GetFiles(ArchivesDirectory).Select(Path.GetFileName).Order().ToList()!
		: [];

	public string StartBackup(RepositoryLocation location)
	{
		var builder = DbConnectionStringBuilder.Parse(location);
		System.IO.Directory.CreateDirectory(ArchivesDirectory);
		string archive = $"{builder.InitialCatalog}_{DateTime.Now:yyyyMMdd_HHmmss_fff}.json";

		return Start(_Backups, archive, progress => RepositoriesManager.ExportRepository(location, ToFileLocation(archive), progress));
	}

	public RepositoryProcessDto? GetBackupDescription(string processId) => _Backups.GetValueOrDefault(processId);

	public string StartRestore(RepositoryLocation location, string archive) =>
		Start(_Restores, archive, progress => RepositoriesManager.ImportRepository(location, ToFileLocation(archive), progress));

	public RepositoryProcessDto? GetRestoreDescription(string processId) => _Restores.GetValueOrDefault(processId);

	private static RepositoryLocation ToFileLocation(string archive) => new($"{RepositoryLocation.File}://{Path.Combine(ArchivesDirectory, archive)}");

	private string Start(ConcurrentDictionary<string, RepositoryProcessDto> processes, string archive, Action<IProgress<string>> action)
	{
		var process = new RepositoryProcessDto { Id = Guid.NewGuid().ToString("N"), State = OperationState.InProgress, Archive = archive };
		processes[process.Id] = process;

		_ = Task.Run(() =>
		{
			try
			{
				action(new MessagesProgress(process.Messages));
				process.State = OperationState.Completed;
			}
			catch (Exception ex)
			{
				logger.LogError(ex, "Процесс {Id} с архивом {Archive} завершился с ошибкой.", process.Id, archive);
				lock (process.Messages)
					process.Messages.Add(ex.GetMessage());
				process.State = OperationState.Fail;
			}
		});

		return process.Id;
	}

	/// <summary> Adds each message to the process description at once (Progress&lt;T&gt; would post it later) </summary>
	private sealed class MessagesProgress(List<string> messages) : IProgress<string>
	{
		public void Report(string value)
		{
			lock (messages)
				messages.Add(value);
		}
	}
}
