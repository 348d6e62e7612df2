/*
 * Moves calculation data in SQL Server from the underscore-prefixed tables (_Calculations,
 * _Parameters, _Requirements, _Tables) into the tables Calculations, Parameters, Requirements and
 * Tables. UpdateAsync opens one connection and runs the embedded Step1 script batch by batch. It
 * then reads all four old tables fully into memory and edits the parameter and table objects in
 * place. Next it inserts them row by row, converting each parameter with ConvertParameter and each
 * table's content with ConvertTableContent, and at the end runs the embedded Step2 script. The
 * order matters: every read finishes before the first insert, and both in-place edits run before
 * conversion, so the renumbered order steps and replaced unit ids are what gets written.
 */
using System;
using Welletec.Collections;
using AssemblyExtensions = Welletec.Extensions.AssemblyExtensions;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;
using Welletec.Calculations.Web.Server.Repositories.Migrations;
using Welletec.Data;
using Welletec.Measurements;
using Microsoft.Data.SqlClient;

namespace Welletec.Calculations.Web.Server.Repositories.MsSQL.Migrations
{
    internal class Version33To40Updater
    {
        #region Fields

        /// <summary>
        /// Chunk length, in bytes, for each GetBytes call when ReadCalculation and ReadTable copy a
        /// varbinary column into a byte array. The array offset also advances by this amount after
        /// each call.
        /// </summary>
        private const int BUFFER_SIZE = 1024;
        /// <summary>
        /// Connection string given to the constructor; UpdateAsync opens its own connection with it
        /// and disposes the connection when it returns or throws.
        /// </summary>
        private readonly string _ConnectionString;

        #endregion

        #region Constructors

        /// <summary>
        /// Only stores the connection string; nothing touches the database until UpdateAsync is
        /// called.
        /// </summary>
        public Version33To40Updater(string connectionString)
        {
            _ConnectionString = connectionString;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the whole migration on a single connection with no explicit transaction in this
        /// code, so every insert is committed as it executes. The token is passed to every open,
        /// execute and read call, so a cancellation stops at the next awaited call. Statements
        /// already run stay applied.
        /// </summary>
        public async Task UpdateAsync(CancellationToken cancellationToken)
        {
            if (UnitsDirectory.Instance.Natures.Count == 0)
            {
                throw new InvalidOperationException(Resources.UnitsDirectoryIsNotInitialized);
            }

            using (SqlConnection connection = new SqlConnection(_ConnectionString))
            {
                await connection.OpenAsync(cancellationToken);

                // применение первой части скриптов миграции (создание и очистка нужных таблиц)
                string script = AssemblyExtensions.GetTextResource(Assembly.GetExecutingAssembly(), @"Repositories\MsSQL\Migrations\Version33To40_Step1.sql");
                // Batches are split on the exact text "GO" followed by a line feed, because
                // SqlCommand cannot run a GO separator itself. RemoveEmptyEntries drops the empty
                // piece a trailing separator would leave.
                string[] scriptParts = script.Split(new[] { "GO\n" }, StringSplitOptions.RemoveEmptyEntries);
                // Batches run in file order, one command each, so a later batch can rely on
                // objects that an earlier batch created.
                foreach (string scriptPart in scriptParts)
                {
                    using (SqlCommand command = new SqlCommand(scriptPart, connection))
                    {
                        await command.ExecuteNonQueryAsync(cancellationToken);
                    }
                }

                // чтение данных из старых хранилищ
                List<CalculationV33> oldCalculations = await ReadCalculationsAsync(connection, cancellationToken);
                // The readers run one after another, and each SqlDataReader is disposed before the
                // next command starts, because a connection without multiple active result sets
                // allows only one open reader.
                List<ParameterV33> oldParameters = await ReadParametersAsync(connection, cancellationToken);
                List<RequirementV33> oldRequirements = await ReadRequirementsAsync(connection, cancellationToken);
                List<TableV33> oldTables = await ReadTablesAsync(connection, cancellationToken);

                // исправление данных о порядке отображения параметров
                AlignParametersOrderSteps(oldParameters);

                // корректировка единиц измерений
                FixMeasurementsUnits(oldTables, oldParameters);

                // вставка данных в новые хранилища
                foreach (CalculationV33 calculation in oldCalculations)
                {
                    // VALUES lists no column names, so the Calculations table created by Step1
                    // must have its columns in exactly this order: Id, ParentId, Name, Slide,
                    // Description, IsFinal.
                    script = "INSERT INTO Calculations VALUES(@Id, @ParentId, @Name, @Slide, @Description, @IsFinal)";
                    using (SqlCommand command = new SqlCommand(script, connection))
                    {
                        command.Parameters.Add("@Id", System.Data.SqlDbType.UniqueIdentifier).Value = Guid.Parse(calculation.Id);
                        // A ParentId equal to the all-zero Guid in "N" format (32 zeros, no
                        // dashes) marks a calculation with no parent, and is stored as NULL. Any
                        // other value must be a parsable Guid, or Guid.Parse throws and the
                        // migration stops.
                        command.Parameters.Add("@ParentId", System.Data.SqlDbType.UniqueIdentifier).Value =
                            calculation.ParentId == Guid.Empty.ToString("N") ? (object)DBNull.Value : Guid.Parse(calculation.ParentId);
                        command.Parameters.Add("@Name", System.Data.SqlDbType.NVarChar).Value = calculation.Name;
                        // ReadCalculation returns an empty array, never null, for a missing slide,
                        // so the Length check is enough to turn it into NULL.
                        command.Parameters.Add("@Slide", System.Data.SqlDbType.VarBinary).Value = calculation.Slide.Length == 0 ? (object)DBNull.Value : calculation.Slide;
                        // An empty description is stored as NULL rather than as an empty string,
                        // which matches how ReadCalculation turns a NULL description into
                        // string.Empty.
                        command.Parameters.Add("@Description", System.Data.SqlDbType.NVarChar).Value = !string.IsNullOrEmpty(calculation.Description) ? (object)calculation.Description : DBNull.Value;
                        command.Parameters.Add("@IsFinal", System.Data.SqlDbType.Bit).Value = calculation.IsFinal;
                        await command.ExecuteNonQueryAsync(cancellationToken);
                    }
                }

                foreach (ParameterV33 oldParameter in oldParameters)
                {
                    ParameterV40 parameter = ConvertParameter(oldParameter);
                    // The positional column order here has to match the Parameters table that
                    // Step1 creates. ValueType and ValueSourceType go in as TinyInt, so their enum
                    // values must fit in 0 to 255.
                    script = "INSERT INTO Parameters VALUES(@Id, @CalculationId, @Designation, @Name, @ValueType, @ValueSourceType, @ValueSource, @IsVisible, @Description, @OrderStep)";
                    using (SqlCommand command = new SqlCommand(script, connection))
                    {
                        command.Parameters.Add("@Id", System.Data.SqlDbType.UniqueIdentifier).Value = parameter.Id;
                        command.Parameters.Add("@CalculationId", System.Data.SqlDbType.UniqueIdentifier).Value = parameter.CalculationId;
                        command.Parameters.Add("@Designation", System.Data.SqlDbType.NVarChar).Value = parameter.Designation;
                        command.Parameters.Add("@Name", System.Data.SqlDbType.NVarChar).Value = parameter.Name;
                        command.Parameters.Add("@ValueType", System.Data.SqlDbType.TinyInt).Value = parameter.ValueType;
                        command.Parameters.Add("@ValueSourceType", System.Data.SqlDbType.TinyInt).Value = parameter.ValueSourceType;
                        command.Parameters.Add("@ValueSource", System.Data.SqlDbType.NVarChar).Value = parameter.ValueSource;
                        command.Parameters.Add("@IsVisible", System.Data.SqlDbType.Bit).Value = parameter.IsVisible;
                        command.Parameters.Add("@Description", System.Data.SqlDbType.NVarChar).Value = !string.IsNullOrEmpty(parameter.Description) ? (object)parameter.Description : DBNull.Value;
                        command.Parameters.Add("@OrderStep", System.Data.SqlDbType.Int).Value = parameter.OrderStep;
                        await command.ExecuteNonQueryAsync(cancellationToken);
                    }
                }

                // Requirements are copied as they are. Only their string Id and ParentId are
                // parsed into Guids, and the ParentId becomes CalculationId.
                foreach (RequirementV33 requirement in oldRequirements)
                {
                    script = "INSERT INTO Requirements VALUES(@Id, @CalculationId, @Name, @Value)";
                    using (SqlCommand command = new SqlCommand(script, connection))
                    {
                        command.Parameters.Add("@Id", System.Data.SqlDbType.UniqueIdentifier).Value = Guid.Parse(requirement.Id);
                        command.Parameters.Add("@CalculationId", System.Data.SqlDbType.UniqueIdentifier).Value = Guid.Parse(requirement.ParentId);
                        command.Parameters.Add("@Name", System.Data.SqlDbType.NVarChar).Value = requirement.Name;
                        command.Parameters.Add("@Value", System.Data.SqlDbType.NVarChar).Value = requirement.Value;
                        await command.ExecuteNonQueryAsync(cancellationToken);
                    }
                }

                foreach (TableV33 table in oldTables)
                {
                    script = "INSERT INTO Tables VALUES(@Id, @Name, @Content, @MUnitId)";
                    using (SqlCommand command = new SqlCommand(script, connection))
                    {
                        command.Parameters.Add("@Id", System.Data.SqlDbType.UniqueIdentifier).Value = Guid.Parse(table.Id);
                        command.Parameters.Add("@Name", System.Data.SqlDbType.NVarChar).Value = table.Name;
                        // ConvertTableContent returns a serialized empty table when the content is
                        // null, so every inserted row gets some content text.
                        command.Parameters.Add("@Content", System.Data.SqlDbType.NVarChar).Value = ConvertTableContent(table.Content);
                        command.Parameters.Add("@MUnitId", System.Data.SqlDbType.NVarChar).Value = !string.IsNullOrEmpty(table.MUnitId) ? (object)table.MUnitId : DBNull.Value;
                        await command.ExecuteNonQueryAsync(cancellationToken);
                    }
                }

                // применение второй части скриптов миграции (удаление старых хранилищ)
                script = AssemblyExtensions.GetTextResource(Assembly.GetExecutingAssembly(), @"Repositories\MsSQL\Migrations\Version33To40_Step2.sql");
                // Step2 runs only after all inserts have succeeded. An exception earlier in
                // UpdateAsync leaves the old tables in place, though rows already inserted stay.
                scriptParts = script.Split(new[] { "GO\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string scriptPart in scriptParts)
                {
                    using (SqlCommand command = new SqlCommand(scriptPart, connection))
                    {
                        await command.ExecuteNonQueryAsync(cancellationToken);
                    }
                }
            }
        }

        /// <summary>
        /// Reads every _Calculations row into memory through ReadCalculation. It returns an empty
        /// list when the table has no rows.
        /// </summary>
        private async Task<List<CalculationV33>> ReadCalculationsAsync(SqlConnection connection, CancellationToken cancellationToken)
        {
            var calculations = new List<CalculationV33>();

            // SELECT * is used, so ReadCalculation depends on the table's physical column order:
            // Id, ParentId, Name, Slide, Description, IsFinal.
            string script = $"SELECT * FROM _Calculations";
            using (SqlCommand command = new SqlCommand(script, connection))
            {
                using (SqlDataReader reader = await command.ExecuteReaderAsync(cancellationToken))
                {
                    while (await reader.ReadAsync(cancellationToken))
                    {
                        calculations.Add(ReadCalculation(reader));
                    }
                }
            }

            return calculations;
        }

        /// <summary>
        /// Maps the current reader row to a CalculationV33. The Id and ParentId columns are read as
        /// strings and are parsed into Guids only at insert time.
        /// </summary>
        private CalculationV33 ReadCalculation(SqlDataReader reader)
        {
            // An empty array, not null, stands for "no slide", which the insert then turns into
            // NULL.
            byte[] slide = Array.Empty<byte>();
            if (!reader.IsDBNull(3))
            {
                // GetBytes called with a null buffer copies nothing and returns the total length
                // of the field, which sizes the array.
                long size = reader.GetBytes(3, 0, null, 0, 0);
                if (size > 0)
                {
                    slide = new byte[size];
                    long startIndex = 0;
                    int arrayOffset = 0;
                    // The loop copies the field in 1024-byte chunks, adding each call's returned
                    // count to startIndex. For example, a 2500-byte slide is read at offsets 0,
                    // 1024 and 2048, returning 1024, 1024 and 452, so startIndex reaches 2500 and
                    // the loop ends.
                    while (startIndex < size)
                    {
                        startIndex += reader.GetBytes(3, arrayOffset, slide, arrayOffset, BUFFER_SIZE);
                        arrayOffset += BUFFER_SIZE;
                    }
                }
            }

            // A NULL Description becomes string.Empty. Id, ParentId, Name and IsFinal are read
            // with no NULL check, so they are expected to have values.
            return new CalculationV33
            {
                Id = reader.GetString(0),
                ParentId = reader.GetString(1),
                Name = reader.GetString(2),
                Slide = slide,
                Description = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
                IsFinal = reader.GetBoolean(5),
            };
        }

        private async Task<List<ParameterV33>> ReadParametersAsync(SqlConnection connection, CancellationToken cancellationToken)
        {
            var parameters = new List<ParameterV33>();

            string script = $"SELECT * FROM _Parameters";
            using (SqlCommand command = new SqlCommand(script, connection))
            {
                using (SqlDataReader reader = await command.ExecuteReaderAsync(cancellationToken))
                {
                    while (await reader.ReadAsync(cancellationToken))
                    {
                        parameters.Add(ReadParameter(reader));
                    }
                }
            }

            return parameters;
        }

        private ParameterV33 ReadParameter(SqlDataReader reader)
        {
            // Ordinals 0 to 11 follow the _Parameters column order. ValueSource, MUnitId and
            // MUnitDesignation become string.Empty when they are NULL, so later code can call
            // Split and IsNullOrEmpty on them without a null check.
            return new ParameterV33
            {
                Id = reader.GetString(0),
                ParentId = reader.GetString(1),
                Kod = reader.GetString(2),
                Name = reader.GetString(3),
                TypeId = reader.GetInt32(4),
                ValueTypeId = reader.GetInt32(5),
                ValueSource = !reader.IsDBNull(6) ? reader.GetString(6) : string.Empty,
                IsVisible = reader.GetBoolean(7),
                Description = reader.GetString(8),
                OrderStep = reader.GetInt32(9),
                MUnitId = !reader.IsDBNull(10) ? reader.GetString(10) : string.Empty,
                MUnitDesignation = !reader.IsDBNull(11) ? reader.GetString(11) : string.Empty
            };
        }

        /// <summary>
        /// Reads every _Requirements row into memory through ReadRequirement, in the order the
        /// server returns them.
        /// </summary>
        private async Task<List<RequirementV33>> ReadRequirementsAsync(SqlConnection connection, CancellationToken cancellationToken)
        {
            var requirements = new List<RequirementV33>();

            string script = $"SELECT * FROM _Requirements";
            using (SqlCommand command = new SqlCommand(script, connection))
            {
                using (SqlDataReader reader = await command.ExecuteReaderAsync(cancellationToken))
                {
                    while (await reader.ReadAsync(cancellationToken))
                    {
                        requirements.Add(ReadRequirement(reader));
                    }
                }
            }

            return requirements;
        }

        /// <summary>
        /// All four columns are read with GetString and no NULL check, so each column is expected
        /// to hold text.
        /// </summary>
        private RequirementV33 ReadRequirement(SqlDataReader reader)
        {
            return new RequirementV33
            {
                Id = reader.GetString(0),
                ParentId = reader.GetString(1),
                Name = reader.GetString(2),
                Value = reader.GetString(3),
            };
        }

        private async Task<List<TableV33>> ReadTablesAsync(SqlConnection connection, CancellationToken cancellationToken)
        {
            var tables = new List<TableV33>();

            string script = $"SELECT * FROM _Tables";
            using (SqlCommand command = new SqlCommand(script, connection))
            {
                using (SqlDataReader reader = await command.ExecuteReaderAsync(cancellationToken))
                {
                    while (await reader.ReadAsync(cancellationToken))
                    {
                        tables.Add(ReadTable(reader));
                    }
                }
            }

            return tables;
        }

        private TableV33 ReadTable(SqlDataReader reader)
        {
            byte[] content = null;
            // As in ReadCalculation, a NULL content is not passed to GetBytes. When it is NULL or its
            // size is 0, content stays null, and ConvertTableContent turns null into an empty table.
            long size = reader.IsDBNull(2) ? 0 : reader.GetBytes(2, 0, null, 0, 0);
            if (size > 0)
            {
                content = new byte[size];
                long startIndex = 0;
                int arrayOffset = 0;
                while (startIndex < size)
                {
                    // The chunked copy works the same way as in ReadCalculation, but on column 2.
                    startIndex += reader.GetBytes(2, arrayOffset, content, arrayOffset, BUFFER_SIZE);
                    arrayOffset += BUFFER_SIZE;
                }
            }

            return new TableV33
            {
                Id = reader.GetString(0),
                Name = reader.GetString(1),
                Content = content,
                MUnitId = !reader.IsDBNull(3) ? reader.GetString(3) : string.Empty,
                MUnitDesignation = !reader.IsDBNull(4) ? reader.GetString(4) : string.Empty
            };
        }

        /// <summary>
        /// Within each calculation, the code renumbers OrderStep from 1 separately in four groups:
        /// TypeId 1; TypeIds 0, 2 and 3 as one sequence; TypeId 4; and TypeIds 5 and 6 as one
        /// sequence. The old relative order is kept within each group. Parameters with any other
        /// TypeId keep their OrderStep.
        /// </summary>
        private void AlignParametersOrderSteps(List<ParameterV33> parameters)
        {
            // Grouping by ParentId keeps each calculation's numbering separate, so two
            // calculations can each start their groups at 1.
            var parentGroups = parameters.GroupBy(item => item.ParentId);
            foreach (var parentGroup in parentGroups)
            {
                // OrderBy sorts all matching items before it yields the first one, so assigning
                // OrderStep inside the loop does not change the order that loop goes through.
                var group = parentGroup.Where(item => item.TypeId == 1).OrderBy(item => item.OrderStep);
                int orderStep = 1;
                foreach (ParameterV33 parameter in group)
                {
                    parameter.OrderStep = orderStep;
                    orderStep++;
                }

                // ввод типа равно 0, 2, 3
                group = parentGroup.Where(item => item.TypeId == 0).OrderBy(item => item.OrderStep)
                                   .Concat(parentGroup.Where(item => item.TypeId == 2).OrderBy(item => item.OrderStep))
                                   .Concat(parentGroup.Where(item => item.TypeId == 3).OrderBy(item => item.OrderStep));
                // For example, a type 0 parameter with step 7 and type 2 parameters with steps 10
                // and 4 become 1 (type 0), then 2 (the old 4) and 3 (the old 10). Every type 0
                // parameter comes before every type 2, whatever its old step.
                orderStep = 1;
                foreach (ParameterV33 parameter in group)
                {
                    parameter.OrderStep = orderStep;
                    orderStep++;
                }

                // таблица типа равно 4
                group = parentGroup.Where(item => item.TypeId == 4).OrderBy(item => item.OrderStep);
                orderStep = 1;
                foreach (ParameterV33 parameter in group)
                {
                    parameter.OrderStep = orderStep;
                    orderStep++;
                }

                // выражение типа равно 5, 6
                group = parentGroup.Where(item => item.TypeId == 5).OrderBy(item => item.OrderStep)
                                   .Concat(parentGroup.Where(item => item.TypeId == 6).OrderBy(item => item.OrderStep));
                // Type 5 parameters are numbered first and type 6 continue after them. For
                // example, two of type 5 and one of type 6 get 1, 2 and 3.
                orderStep = 1;
                foreach (ParameterV33 parameter in group)
                {
                    parameter.OrderStep = orderStep;
                    orderStep++;
                }
            }
        }

        /// <summary>
        /// Replaces measurement unit ids on tables and parameters before conversion. Two listed ids
        /// are cleared, two others become one fixed id with designation "мм", and only tables have
        /// a fallback through UnitsDirectory.
        /// </summary>
        private void FixMeasurementsUnits(List<TableV33> tables, List<ParameterV33> parameters)
        {
            // Rows with no unit are skipped, so the ids in the switch are only compared against
            // values that are not empty.
            foreach (TableV33 table in tables.Where(item => !string.IsNullOrEmpty(item.MUnitId)))
            {
                switch (table.MUnitId)
                {
                    // Both of these ids, and the designation with them, are cleared, so the table
                    // is stored with a NULL unit.
                    case "V9838B815F57644818A63FC39DB304252":
                    case "VBB4733768E3C438997F2A7AC9182FBF0":
                        table.MUnitId = string.Empty;
                        table.MUnitDesignation = string.Empty;
                        break;
                    // Both of these ids are replaced by a single unit id, and the designation is
                    // set to match.
                    case "V6CDB8F46D23C4E5CB16863CC70079F1C":
                    case "VA5801DBC0F8F4E6FADEB252E9BEC29A1":
                        table.MUnitId = "VEEA77B1085DB4264864B6B831A881933";
                        table.MUnitDesignation = "мм";
                        break;
                    default:
                        // For any other table unit, the code looks up its nature and switches the
                        // table to that nature's basic unit. If FindNature returns null, the table
                        // keeps its original id and designation.
                        var currentMeasurementNature = UnitsDirectory.Instance.FindNature(table.MUnitId);
                        if (currentMeasurementNature != null)
                        {
                            table.MUnitId = currentMeasurementNature.BasicUnit.Id;
                            table.MUnitDesignation = currentMeasurementNature.BasicUnit.Designation;
                        }
                        break;
                }
            }

            // Parameters get the same two explicit replacements as tables but have no default
            // branch, so any other parameter unit id is kept as it is.
            foreach (ParameterV33 parameter in parameters.Where(parameter => !string.IsNullOrEmpty(parameter.MUnitId)))
            {
                switch (parameter.MUnitId)
                {
                    case "V9838B815F57644818A63FC39DB304252":
                    case "VBB4733768E3C438997F2A7AC9182FBF0":
                        parameter.MUnitId = string.Empty;
                        parameter.MUnitDesignation = string.Empty;
                        break;
                    case "V6CDB8F46D23C4E5CB16863CC70079F1C":
                    case "VA5801DBC0F8F4E6FADEB252E9BEC29A1":
                        parameter.MUnitId = "VEEA77B1085DB4264864B6B831A881933";
                        parameter.MUnitDesignation = "мм";
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the new parameter form from the old one. Identity, naming, visibility and
        /// OrderStep are copied, and TypeId decides ValueType, ValueSourceType and which JSON DTO
        /// is serialized into ValueSource. A TypeId outside 0 to 6 matches no case and leaves those
        /// three members at ParameterV40's defaults.
        /// </summary>
        private ParameterV40 ConvertParameter(ParameterV33 oldParameter)
        {
            // Guid.Parse throws on Id or ParentId text that is not a Guid. That ends UpdateAsync
            // in the middle of the parameter inserts.
            ParameterV40 parameter = new ParameterV40
            {
                Id = Guid.Parse(oldParameter.Id),
                CalculationId = Guid.Parse(oldParameter.ParentId),
                Designation = oldParameter.Kod,
                Name = oldParameter.Name,
                Description = oldParameter.Description,
                IsVisible = oldParameter.IsVisible,
                OrderStep = oldParameter.OrderStep
            };

            switch (oldParameter.TypeId)
            {
                // Type 0 becomes a user value with a default UserValueSourceDto, so any old
                // ValueSource and unit are dropped.
                case 0:
                    parameter.ValueType = ParameterValueType.NonSpecified;
                    parameter.ValueSourceType = ValueSourceType.UserValue;
                    parameter.ValueSource = JsonSerializer.Serialize(new UserValueSourceDto());
                    break;

                // справочник
                case 1:
                    // The old ValueSource is used as the guide reference, and the parameter name
                    // is copied into the DTO as well.
                    parameter.ValueType = ParameterValueType.NonSpecified;
                    parameter.ValueSourceType = ValueSourceType.Guide;
                    parameter.ValueSource = JsonSerializer.Serialize(new GuideValueSourceDto
                    {
                        Reference = oldParameter.ValueSource,
                        Name = oldParameter.Name,
                    });
                    // Only the two parameters with exactly these names get the String value type.
                    // Every other guide parameter stays NonSpecified.
                    if (oldParameter.Name == "Профиль заготовки" || oldParameter.Name == "Вид заготовки")
                    {
                        parameter.ValueType = ParameterValueType.String;
                    }
                    break;

                // ввод
                case 2:
                    // ValueTypeIds 4 and 5 both map to String and 6 maps to SplitterType. Any
                    // other id gives NonSpecified.
                    switch (oldParameter.ValueTypeId)
                    {
                        case 4:
                            parameter.ValueType = ParameterValueType.String;
                            break;
                        case 5:
                            parameter.ValueType = ParameterValueType.String;
                            break;
                        case 6:
                            parameter.ValueType = ParameterValueType.SplitterType;
                            break;
                        default:
                            parameter.ValueType = ParameterValueType.NonSpecified;
                            break;
                    }

                    parameter.ValueSourceType = ValueSourceType.UserValue;
                    // Input parameters become a Range of allowable values holding exactly one
                    // item: the whole old ValueSource string, unsplit, even when it is empty.
                    var userValueSource = new UserValueSourceDto
                    {
                        AllowableValuesType = AllowableValuesType.Range,
                        MeasurementsUnitId = oldParameter.MUnitId
                    };
                    userValueSource.AllowableValues.Add(new AllowableValuesItemDto { Value = oldParameter.ValueSource });
                    parameter.ValueSource = JsonSerializer.Serialize(userValueSource);

                    break;

                // список
                case 3:
                    parameter.ValueSourceType = ValueSourceType.UserValue;
                    var dtoValue = new UserValueSourceDto
                    {
                        MeasurementsUnitId = oldParameter.MUnitId
                    };

                    switch (oldParameter.ValueTypeId)
                    {
                        // Логический, скрываемый
                        case 0:

                        // Логический, нескрываемый
                        case 1:
                            // Ids 0 and 1 fall through to the same result: NonSpecified with no
                            // allowable values added.
                            parameter.ValueType = ParameterValueType.NonSpecified;
                            break;

                        // Целый
                        case 2:
                            parameter.ValueType = ParameterValueType.NonSpecified;
                            dtoValue.AllowableValuesType = AllowableValuesType.Values;
                            // The old list is split on ';' and empty pieces are dropped. For
                            // example, "1;2;;5" gives three items: "1", "2" and "5".
                            dtoValue.AllowableValues.AddRange(oldParameter.ValueSource.Split(";", StringSplitOptions.RemoveEmptyEntries).Select(item => new AllowableValuesItemDto { Value = item }));
                            break;

                        // Вещественный
                        case 3:
                            parameter.ValueType = ParameterValueType.NonSpecified;
                            // Same split as for id 2, but the allowable values are marked as an
                            // EquallyRange instead of discrete Values.
                            dtoValue.AllowableValuesType = AllowableValuesType.EquallyRange;
                            dtoValue.AllowableValues.AddRange(oldParameter.ValueSource.Split(";", StringSplitOptions.RemoveEmptyEntries).Select(item => new AllowableValuesItemDto { Value = item }));
                            break;

                        // Текст
                        case 4:
                            parameter.ValueType = ParameterValueType.String;
                            break;

                        // Текст с диапазоном
                        case 5:
                            // Text values split on ';' the same way become a discrete Values list,
                            // with a String value type.
                            parameter.ValueType = ParameterValueType.String;
                            dtoValue.AllowableValuesType = AllowableValuesType.Values;
                            dtoValue.AllowableValues.AddRange(oldParameter.ValueSource.Split(";", StringSplitOptions.RemoveEmptyEntries).Select(item => new AllowableValuesItemDto { Value = item }));
                            break;

                        // Делитель
                        case 6:
                            // Ids 4 and 6 add no allowable values. A ValueTypeId outside 0 to 6
                            // matches no case and leaves ValueType at its default.
                            parameter.ValueType = ParameterValueType.SplitterType;
                            break;
                    }

                    // The DTO is serialized after the inner switch, so a list parameter always
                    // gets a JSON user value source, even when no allowable values were added.
                    parameter.ValueSource = JsonSerializer.Serialize(dtoValue);
                    break;

                // таблица
                case 4:
                    parameter.ValueType = ParameterValueType.NonSpecified;
                    parameter.ValueSourceType = ValueSourceType.Table;
                    // The old source is expected in the form "tableId:inputs:cellId". For example,
                    // "T:a, b:" gives InputParameters ["a", "b"] and a null CellId. With fewer
                    // than three colon-separated parts, tableValue[2] throws
                    // IndexOutOfRangeException.
                    var tableValue = oldParameter.ValueSource.Split(':');
                    TableValueSourceDto tableDto = new TableValueSourceDto
                    {
                        TableId = Guid.Parse(tableValue[0]),
                        CellId = !string.IsNullOrEmpty(tableValue[2]) ? Guid.Parse(tableValue[2]) : null,
                        InputParameters = string.IsNullOrEmpty(tableValue[1]) ? new List<string>() : tableValue[1].Split(",").Select(item => item.Trim()).ToList(),
                    };

                    // An empty middle part gives an empty input list rather than a list with one
                    // empty entry.
                    parameter.ValueSource = JsonSerializer.Serialize(tableDto);
                    break;

                // выражение
                case 5:
                    // Expression parameters are strings only when ValueTypeId is 4. The expression
                    // text and the adjusted unit id are carried over.
                    parameter.ValueType = oldParameter.ValueTypeId == 4 ? ParameterValueType.String : ParameterValueType.NonSpecified;
                    parameter.ValueSourceType = ValueSourceType.Expression;
                    var expression = new ExpressionValueSourceDto
                    {
                        Expression = oldParameter.ValueSource,
                        MeasurementsUnitId = oldParameter.MUnitId
                    };
                    parameter.ValueSource = JsonSerializer.Serialize(expression);
                    break;

                // Type 6 is always a String expression. No unit is attached, even if the old
                // parameter had one.
                case 6:
                    parameter.ValueType = ParameterValueType.String;
                    parameter.ValueSourceType = ValueSourceType.Expression;

                    var labelExpression = new ExpressionValueSourceDto
                    {
                        Expression = oldParameter.ValueSource
                    };
                    parameter.ValueSource = JsonSerializer.Serialize(labelExpression);

                    break;
            }

            return parameter;
        }

        /// <summary>
        /// Decodes the old table content as UTF-8 XML, reads it through DataTableReaderWriter,
        /// adjusts column widths and styles, and returns it written as JSON.
        /// </summary>
        private string ConvertTableContent(byte[] oldTable)
        {
            if (oldTable == null)
            {
                return JsonSerializer.Serialize(new DataTable());
            }

            string tableXml = Encoding.UTF8.GetString(oldTable);
            DataTable dataTable = DataTableReaderWriter.Read(tableXml);
            // Columns with a width of 0 get a width of 150. Any other width is kept.
            foreach (DataTableColumn column in dataTable.Columns)
            {
                if (column.Width == 0)
                {
                    column.Width = 150;
                }
            }

            // Every style, whatever its old colors, ends up with a transparent background and
            // black text.
            foreach (DataTableCellStyle cellStyle in dataTable.Styles)
            {
                cellStyle.Background = Color.Transparent;
                cellStyle.Foreground = Color.Black;
            }

            return DataTableReaderWriter.Write(dataTable, SerializationFormat.Json);
        }

        #endregion
    }
}
