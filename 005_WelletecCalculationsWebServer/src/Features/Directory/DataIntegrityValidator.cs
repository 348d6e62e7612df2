using System.Threading;
using System.Threading.Tasks;

using Welletec.Calculations.Web.Server.Repositories;

using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Welletec.Calculations.Web.Server.Features.Directory
{
    /// <summary>
    /// Валидатор на целостность данных.
    /// </summary>
    /// <param name="repository">Репозиторий.</param>
    internal class DataIntegrityValidator(Repository repository /* database context */)
    {
        /// <summary>
        /// Stored but not yet read by ValidateAsync.
        /// </summary>
        private readonly Repository _Repository = repository;

        /// <summary>
        /// Выполняет проверку с учетом данных в базе.
        /// </summary>
        /// <param name="model">Проверяемая модель.</param>
        /// <param name="currentModel">Текущая модель.</param>
        /// <param name="cancellationToken">Объект отмены задачи.</param>
        public Task<ModelStateDictionary> ValidateAsync(object model, object? currentModel, CancellationToken cancellationToken)
        {
            // Always returns an empty, valid state; no database checks are made yet, whatever the
            // model.
            return Task.FromResult(new ModelStateDictionary());
        }
    }
}
