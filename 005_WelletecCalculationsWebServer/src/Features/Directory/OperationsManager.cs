using System;
using System.Collections.Generic;
using System.Linq;

using Welletec.Data.Manipulation;

using Microsoft.Extensions.Logging;

namespace Welletec.Calculations.Web.Server.Features.Directory
{
    /// <summary>
    /// Менеджер операций.
    /// </summary>
    /// <param name="logger">Журнал событий.</param>
    internal class OperationsManager(ILogger<OperationsManager> logger)
    {
        /// <summary>
        /// The operations list is fixed at construction; its instances carry their own run state,
        /// so the manager must live as long as the runs it tracks.
        /// </summary>
        private readonly List<IOperation> _Operations =
        [
            new SynchronizeWithPolynomOperation()
        ];

        private readonly ILogger<OperationsManager> _Logger = logger;

        /// <summary>
        /// Возвращает список операций.
        /// </summary>
        public List<IOperation> GetOperations() => [.. _Operations];

        /// <summary>
        /// Возвращает операцию по уникальному идентификатору.
        /// </summary>
        /// <param name="id">Уникальный идентификатор.</param>
        public IOperation? GetOperation(Guid id) => _Operations.FirstOrDefault(operation => operation.Id == id);

        /// <summary>
        /// Выполнение операции по уникальному идентификатору.
        /// </summary>
        /// <param name="id">Уникальный идентификатор.</param>
        /// <param name="context">Контекст выполнения операции.</param>
        public void StartOperation(Guid id, OperationExecutionContext context)
        {
            var operation = _Operations.FirstOrDefault(operation => operation.Id == id);
            if (operation == null)
            {
                throw new InvalidOperationException(Resources.OperationNotFound);
            }

            // Checked here too, before Start, so a running operation is rejected without touching
            // its context.
            if (operation.State == OperationState.InProgress)
            {
                throw new InvalidOperationException(Resources.OperationAlreadyStarted);
            }

            operation.Start(context);
        }

        /// <summary>
        /// Остановка операции по уникальному идентификатору.
        /// </summary>
        /// <param name="id">Уникальный идентификатор.</param>
        public void StopOperation(Guid id)
        {
            var operation = _Operations.FirstOrDefault(operation => operation.Id == id);
            if (operation == null)
            {
                throw new InvalidOperationException(Resources.OperationNotFound);
            }

            // Stopping an operation that isn't running is left to the operation itself.
            operation.Stop();
        }
    }
}
