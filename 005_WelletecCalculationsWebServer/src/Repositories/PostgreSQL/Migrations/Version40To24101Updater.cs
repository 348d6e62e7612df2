/*
 * A PostgreSQL data migration that renames the "formula" key to "expression" in the ValueSource
 * text of parameters whose ValueSourceType is 4. It then sets the stored version to 24.1.0.1. One
 * connection is used for every step: rows are loaded first, then each is rewritten with its own
 * UPDATE, and Metadata is changed last.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;
using NpgsqlTypes;

namespace Welletec.Calculations.Web.Server.Repositories.PostgreSQL.Migrations
{
	internal class Version40To24101Updater
	{
		private readonly string _ConnectionString;

		public Version40To24101Updater(string connectionString)
		{
			_ConnectionString = connectionString;
		}

		public async Task UpdateAsync(CancellationToken cancellationToken)
		{
			using var connection = new NpgsqlConnection(_ConnectionString);
			await connection.OpenAsync(cancellationToken);

			// Читаем параметры с типом "Формула"
			var parameters = await ReadExpressionParametersAsync(connection, cancellationToken);

			// Переименовываем содержимое свойства "формула" в параметрах в свойство "выражение" и обновляем таблицу
			foreach (var parameter in parameters)
			{
				// This is a plain text replacement of the quoted token, so it also changes a value
				// equal to "formula". Rerunning is harmless because renamed rows no longer contain
				// the token.
				var updatedValueSource = parameter.ValueSource.Replace("\"formula\"", "\"expression\"");

				const string UpdateParametersQuery = "UPDATE Parameters SET ValueSource = @ValueSource WHERE Id = @Id";
				await using var command = new NpgsqlCommand(UpdateParametersQuery, connection);
				_ = command.Parameters.Add("@Id", NpgsqlDbType.Uuid).Value = parameter.Id;
				_ = command.Parameters.Add("@ValueSource", NpgsqlDbType.Varchar).Value = updatedValueSource;

				await command.ExecuteNonQueryAsync(cancellationToken);
			}

			// Обновляем версию
			const string UpdateVersionQuery = "UPDATE Metadata SET Value = '24.1.0.1' WHERE Name = 'Version'";
			await using var versionCommand = new NpgsqlCommand(UpdateVersionQuery, connection);
			// This runs only after every parameter has been updated, so an interrupted run leaves
			// the old version in place.
			await versionCommand.ExecuteNonQueryAsync(cancellationToken);
		}

		private async Task<List<ParameterValueSource>> ReadExpressionParametersAsync(NpgsqlConnection connection, CancellationToken cancellationToken)
		{
			const string SelectQuery = "SELECT Id, ValueSource FROM Parameters WHERE ValueSourceType = 4";
			using var command = new NpgsqlCommand(SelectQuery, connection);
			var result = new List<ParameterValueSource>();
			using var reader = await command.ExecuteReaderAsync(cancellationToken);
			while (await reader.ReadAsync(cancellationToken))
				result.Add(new ParameterValueSource()
				{
					Id = reader.GetGuid(0),
					ValueSource = reader.IsDBNull(1) ? string.Empty : reader.GetString(1)
				});
			return result;
		}

		private struct ParameterValueSource
		{
			public Guid Id { get; set; }
			public string ValueSource { get; set; }
		}
	}
}
