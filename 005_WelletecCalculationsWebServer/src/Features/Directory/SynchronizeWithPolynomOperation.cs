/*
 * Runs a one-step operation that brings calculation parameters whose values come from the guide
 * into line with the Polynom parameter library. Execute resets the step and starts
 * SynchronizeGuideParametersAsync. That method loads the guide-sourced parameters and looks up
 * each referenced library property by name on the Polynom web server, caching each lookup that
 * succeeds. It then rewrites the stored reference and value type, saves once, and records a count
 * summary. State is worked out on every read from the base task state and the step state, so a
 * finished run reports Completed, Fail or Cancelled through the step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

using Welletec.Calculations.Web.Server.Integration.Polynom;
using Welletec.Extensions;

using Microsoft.EntityFrameworkCore;

namespace Welletec.Calculations.Web.Server.Features.Directory
{
    internal class SynchronizeWithPolynomOperation : OperationBase
    {
        public SynchronizeWithPolynomOperation()
        {
            // OperationsManager finds this operation by this Id, so changing it changes the
            // identifier that callers must use.
            Id = Guid.Parse("367E03CD-C090-4168-8A1C-4AEBEB61048A");
            Group = new CommonOperationsGroup();
            // SynchronizeGuideParametersAsync works on Steps[0], so this single step must stay
            // first.
            Steps.Add(new OperationStep("Синхронизация типов значений параметров из справочника"));
        }
        public override Guid Id { get; }
        public override string Name => Resources.SynchronizeWithPolynom;
        public override Data.Manipulation.OperationState State => GetState();
        public override IOperationGroup Group { get; }

        protected override Task Execute(OperationExecutionContext context, CancellationToken cancellationToken)
        {
            var state = GetState();
            if (state == Data.Manipulation.OperationState.InProgress)
            {
                throw new InvalidOperationException(Resources.OperationAlreadyStarted);
            }

            // Clearing the last run's state and messages stops GetState from reporting an old Fail
            // or Completed while the new run is starting.
            Steps.ForEach(step =>
            {
                step.State = Data.Manipulation.OperationState.Ready;
                step.Result.Clear();
            });
            return SynchronizeGuideParametersAsync(context, cancellationToken);
        }
        /// <summary>
        /// Step states are checked only when the task reports Ready, in the priority Fail, then
        /// Cancelled, then all Completed; any other mix stays Ready. A freshly reset step gives
        /// Ready, and a finished step gives Completed.
        /// </summary>
        private Data.Manipulation.OperationState GetState()
        {
            var state = GetTaskState();
            if (state == Data.Manipulation.OperationState.Ready)
            {
                var stepStates = Steps.Select(step => step.State).ToList();
                if (stepStates.Any(stepState => stepState == Data.Manipulation.OperationState.Fail))
                {
                    state = Data.Manipulation.OperationState.Fail;
                }
                else if (stepStates.Any(stepState => stepState == Data.Manipulation.OperationState.Cancelled))
                {
                    state = Data.Manipulation.OperationState.Cancelled;
                }
                else if (stepStates.All(stepState => stepState == Data.Manipulation.OperationState.Completed))
                {
                    state = Data.Manipulation.OperationState.Completed;
                }
            }
            return state;
        }

        /// <summary>
        /// Синхронизация типов значений параметров из справочников.
        /// </summary>
        /// <param name="context">Контекст выполнения операции.</param>
        /// <param name="cancellationToken">Объект отмены задачи.</param>
        private async Task SynchronizeGuideParametersAsync(OperationExecutionContext context, CancellationToken cancellationToken)
        {
            var step = Steps[0];

            // Библиотека параметров выполняется на своём сервере
            step.State = Data.Manipulation.OperationState.InProgress;

            try
            {
                // A missing Polynom server address fails the step, and its message is stored as
                // the step result.
                var remoteAddress = context.ProductsKit.GetProductWebServer(Globals.PolynomId);
                if (string.IsNullOrEmpty(remoteAddress))
                {
                    throw new InvalidOperationException(Resources.PolynomServerAddressNotFound);
                }

                using var httpClient = context.HttpClientFactory.CreateClient();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", context.AccessToken);
                httpClient.BaseAddress = new Uri(remoteAddress);
                var client = new PolynomApiClient(httpClient);

                // Получаем все параметры, слежение за значениями которых осуществляется из библиотеки параметров
                var parameters = await context.Repository.Parameters
                    .Where(item => item.ValueSourceType == ValueSourceType.Guide)
                    .ToListAsync(cancellationToken);

                // The cache ignores case, so "Density" and "density" share one request; names that
                // are not found are not cached and are requested again each time they appear.
                var definitions = new Dictionary<string, PropertyDefinitionDto>(StringComparer.OrdinalIgnoreCase);

                int updatedCount = 0;
                // A parameter whose value source deserializes to null is counted in neither
                // updatedCount nor notFoundCount.
                int notFoundCount = 0;
                foreach (var parameter in parameters)
                {
                    // Получаем то свойство параметра библиотеки для полей которого надо обновить параметр расчёта
                    var valueSource = JsonSerializer.Deserialize<GuideValueSourceDto>(parameter.ValueSource);
                    if (valueSource == null)
                    {
                        continue;
                    }

                    var paramName = valueSource.Name;
                    // An empty library name in the value source falls back to the calculation
                    // parameter's own name.
                    if (string.IsNullOrEmpty(paramName))
                    {
                        paramName = parameter.Name;
                    }

                    if (!definitions.TryGetValue(paramName, out var propertyDefinition))
                    {
                        // Запрашиваем параметр библиотеки только один раз, что бы исключить множество запросов,
                        // в значениях могут быть ссылки на один и тот же параметр.
                        propertyDefinition = await client.GetPropertyDefinitionByNameAsync(paramName, cancellationToken);

                        if (propertyDefinition == null)
                        {
                            notFoundCount++;
                            continue;
                        }

                        definitions[paramName] = propertyDefinition;
                    }

                    // Заменяем ссылку библиотеки, т.к. параметры меняются при обнаружении дубликатов по
                    // именам (код тоже рассчитывается из наименования параметра
                    valueSource.Reference = propertyDefinition.Code;
                    // The whole value source JSON is rewritten from GuideValueSourceDto, with the
                    // Reference taken from the library code.
                    parameter.ValueSource = JsonSerializer.Serialize(valueSource);

                    // задаём новый тип параметра расчёта
                    switch (propertyDefinition.Type)
                    {
                        case PolynomPropertyType.String:
                        case PolynomPropertyType.List:
                        case PolynomPropertyType.Section:
                        case PolynomPropertyType.Change:
                            {
                                parameter.ValueType = ParameterValueType.String;
                                break;
                            }
                        case PolynomPropertyType.Boolean:
                        case PolynomPropertyType.Colour:
                            {
                                parameter.ValueType = ParameterValueType.Boolean;

                                break;
                            }
                        // Any property type not listed, including types added to the library
                        // later, becomes Double, the default value type.
                        default:
                            {
                                // не поддерживаемые типы данных значений параметров
                                parameter.ValueType = ParameterValueType.Double;
                                break;
                            }
                    }

                    // This counts every parameter whose definition was found, even when its
                    // reference and type did not change.
                    updatedCount++;
                }
                // Changes are saved once after the loop, so an exception earlier in the loop saves
                // none of them.
                await context.Repository.SaveChangesAsync(cancellationToken);
                // The summary gives the total number of guide parameters, the number updated and
                // the number not found; skipped parameters make the total larger than the other
                // two together.
                step.Result.Add(string.Format(Resources.UpdateParamatersFromGuideResults, parameters.Count, updatedCount, notFoundCount));
                step.State = Data.Manipulation.OperationState.Completed;
            }
            catch (OperationCanceledException)
            {
                // Cancellation marks the step Cancelled without a result message; other exceptions
                // mark it Fail and record the message.
                step.State = Data.Manipulation.OperationState.Cancelled;
            }
            catch (Exception exc)
            {
                // Any other failure, including invalid value-source JSON or an HTTP error, ends
                // the step before anything is saved.
                step.State = Data.Manipulation.OperationState.Fail;
                step.Result.Add(exc.GetMessage());
            }
        }
    }
}
