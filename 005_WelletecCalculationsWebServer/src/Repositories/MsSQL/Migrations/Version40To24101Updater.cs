using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace Welletec.Calculations.Web.Server.Repositories.MsSQL.Migrations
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
            using SqlConnection connection = new(_ConnectionString);
            await connection.OpenAsync(cancellationToken);

            // The rows are fully buffered and the reader is closed before any UPDATE runs, because
            // one connection cannot normally execute another command while a data reader is still
            // open on it.
            List<ParameterValueSource> parameters = await ReadExpressionParametersAsync(connection, cancellationToken);
            foreach (var item in parameters)
            {
                // The quotes are part of the match, so {"formula":"a+b"} becomes
                // {"expression":"a+b"}, while an unquoted formula is left unchanged.
                var updatedValueSource = item.ValueSource.Replace("\"formula\"", "\"expression\"");

                var updateCommandText = $"UPDATE Parameters SET ValueSource = @ValueSource WHERE Id = @Id";
                using (SqlCommand command = new(updateCommandText, connection))
                {
                    _ = command.Parameters.Add("@Id", SqlDbType.UniqueIdentifier).Value = item.Id;
                    _ = command.Parameters.Add("@ValueSource", SqlDbType.NVarChar).Value = updatedValueSource;
                    _ = await command.ExecuteNonQueryAsync(cancellationToken);
                }
            }

            // This runs last, so if a row update throws or is cancelled, the stored version is not
            // advanced.
            var updateVersionCommand = $"UPDATE Metadata SET Value = '24.1.0.1' WHERE Name = 'Version'";
            using SqlCommand versionCommand = new(updateVersionCommand, connection);
            _ = await versionCommand.ExecuteNonQueryAsync(cancellationToken);
        }

        private async Task<List<ParameterValueSource>> ReadExpressionParametersAsync(SqlConnection connection, CancellationToken cancellationToken)
        {
            using SqlCommand command = new ("SELECT Id, ValueSource FROM Parameters WHERE ValueSourceType = 4", connection);
            List<ParameterValueSource> result = new();
            using var reader = await command.ExecuteReaderAsync(cancellationToken);
            while (await reader.ReadAsync(cancellationToken))
            {
                result.Add(new ParameterValueSource
                {
                    Id = reader.GetGuid(0),
                    ValueSource = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                });
            }
            return result;
        }

        private struct ParameterValueSource 
        {
            public Guid Id { get; set; }
            public string ValueSource { get; set; }
        }
    }
}
