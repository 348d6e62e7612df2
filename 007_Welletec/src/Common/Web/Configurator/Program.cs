using Welletec.Common.Web.Configurator.Commands;
using Welletec.Common.Web.Repositories;
using Microsoft.Extensions.Configuration;
using Serilog;
using System;
using System.CommandLine;
using System.CommandLine.Parsing;
using System.IO;
using System.Threading.Tasks;

namespace Welletec.Common.Web.Configurator
{
    public static class Program
    {
        /// <summary>
        /// Точка входа в программу.
        /// </summary>
        /// <param name="args">Аргументы командной строки.</param>
        /// <returns>Код завершения.</returns>
        [STAThread]
        public static async Task<int> Main(string[] args)
        {
            // Если сборки не загружены в домен приложения
            AssemblyResolver.Activate();

            // Resolving assemblies is activated before Run so that types used there can already be
            // loaded.
            return await Run(args);
        }


        /// <summary>
        /// Выполняет запуск исполняемого файла.
        /// </summary>
        /// <param name="args">Аргументы.</param>
        /// <returns>Код завершения.</returns>
        private static async Task<int> Run(string[] args)
        {
            // Репозиторий должен быть инициализирован для работы конфигуратора.
            RepositoriesManager.Initialize();

            // Создает файл с настройками, если файл не найден.
            ConfigurationUpdater.Update();

            // Получаем конфигурацию логгера из файла с настройками и переменных окружения.
            var configuration = new ConfigurationBuilder()
                .SetBasePath(Directory.GetCurrentDirectory())
                .AddJsonFile(ConfigurationFiles.Config.FullName, optional: true, reloadOnChange: false)
                .AddEnvironmentVariables(prefix: "LOG_")
                .Build();

            // Инициализация объекта логгирования Serilog
            Log.Logger = new LoggerConfiguration()
                .ReadFrom.Configuration(configuration)
                .CreateLogger();

            // Создание основной команды, содержащей подкоманды.
            var rootCommand = new RootCommand(Resources.ServerConfigurationUtility);

            // Добавляет подкоманды в основную команду
            rootCommand.Add(new CreateDatabaseCommand());
            rootCommand.Add(new UpdateDatabaseCommand());
            rootCommand.Add(new ExportProductsKitsCommand());
            rootCommand.Add(new ImportProductsKitsCommand());

            // Парсит аргументы командной строки
            var parseResult = rootCommand.Parse(args);

            // Parse errors are logged through Serilog and the command action is never invoked; the
            // exit code is then 1.
            if (parseResult.Errors.Count > 0)
            {
                foreach (var parseError in parseResult.Errors)
                {
                    Log.Error(parseError.Message);
                }

                return 1;
            }

            // Stays 0 when the action throws, because the exception is only logged below.
            var exitStatus = 0;

            try
            {
                // The exit code comes from the chosen command: 0 on success and 1 on failure.
                exitStatus = await parseResult.InvokeAsync();
            }

            catch (Exception ex)
            {
                // Commands catch their own errors and return 1, so this handler sees only failures
                // outside them.
                Log.Error(ex, "Something went wrong");
            }

            finally
            {
                // Перед выходом из программы следует убедиться, что все данные записаны в лог
                await Log.CloseAndFlushAsync();
            }

            return exitStatus;
        }
    }
}
