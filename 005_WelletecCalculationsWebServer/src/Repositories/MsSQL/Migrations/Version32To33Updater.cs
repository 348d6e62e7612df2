using Welletec.Extensions;
using Microsoft.Data.SqlClient;
using System.Reflection;
using System.Text;

namespace Welletec.Calculations.Web.Server.Repositories.MsSQL.Migrations
{
	/// <summary>
	/// Обновление БД с версии 32 до 33
	/// </summary>
	class Version32To33Updater
	{
		readonly string _ConnectionString;

		/// <summary>
		/// .ctor
		/// </summary>
		/// <param name="connectionString"></param>
		public Version32To33Updater(string connectionString)
		{
			_ConnectionString = connectionString;
		}

		/// <summary>
		/// Обновление БД
		/// </summary>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		public async Task UpdateAsync(CancellationToken cancellationToken)
		{
			using var connection = new SqlConnection(_ConnectionString);
			await connection.OpenAsync(cancellationToken);

			// Обновление хранимых в БД значений типа Parameter и ParameterType.Enum, т.к. в них используется константное значение гуид типа документа заготовок. Так как при выполнении скрипта при отсутствии данных в таблице Parameters возникает ошибка, добавлена проверка на наличие записей.
			var count = 0;
			var query = "SELECT COUNT(Id) FROM Parameters WHERE TypeId=1";
			SqlCommand command;
			using (command = new SqlCommand(query, connection))
				count = (int)await command.ExecuteScalarAsync(cancellationToken);

			// The rewrite runs only when rows exist, since the script errors on an empty table.
			if (count > 0)
			{
				// Получение всех записей
				var parameters = new List<(string Id, string Name, string ValueSource)>();
				query = "SELECT Id, Name, ValueSource FROM Parameters WHERE TypeId=1";
				using (command = new SqlCommand(query, connection))
				using (var reader = await command.ExecuteReaderAsync(cancellationToken))
				{
					while (await reader.ReadAsync(cancellationToken))
					{
						parameters.Add(
							(Id: reader.GetString(0),
							Name: reader.GetString(1),
							ValueSource: await reader.IsDBNullAsync(2, cancellationToken) ? string.Empty : reader.GetString(2)));
					}
				}

				var script = new StringBuilder();
				// With XACT_ABORT on, any failing UPDATE rolls back the whole batch, so the rows
				// change together or not at all.
				script.AppendLine("SET XACT_ABORT ON");
				script.AppendLine("BEGIN TRANSACTION");

				// Обновление всех записей параметра Профиль заготовки
				foreach (var parameter in parameters)
				{
					// Rows already holding the value, compared case-insensitively with its "V"
					// prefix, are skipped, so rerunning the step adds no updates for them.
					if (parameter.ValueSource.ToUpper() == "V0D7C41BD83754D688A1F70EB8AA63590" ||
						parameter.Name != "Профиль заготовки")
					{
						continue;
					}
					// Single quotes in the Id are doubled because the value is inlined into the
					// SQL text rather than passed as a parameter.
					script.AppendLine($"UPDATE Parameters SET ValueSource='V0d7c41bd83754d688a1f70eb8aa63590' WHERE Id='{parameter.Id.Replace("'", "''")}'");
				}
				script.AppendLine("COMMIT TRANSACTION");

				using (command = new SqlCommand(script.ToString(), connection))
					await command.ExecuteNonQueryAsync(cancellationToken);
			}

			var sql = Assembly.GetExecutingAssembly().GetTextResource("Repositories\\MsSQL\\Migrations\\Version32To33_Step1.sql");
			// Only "GO" followed by a bare "\n" splits batches, so a script saved with CRLF line
			// endings or with a final GO lacking a newline is sent as one batch containing GO.
			var queries = sql.Split(new string[] { "GO\n" }, StringSplitOptions.RemoveEmptyEntries);
			foreach (var batch in queries)
			{
				using (command = new SqlCommand(batch, connection))
					await command.ExecuteNonQueryAsync(cancellationToken);
			}
		}
	}
}
