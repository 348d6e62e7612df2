/*
 * Reads and writes the global calculation settings, which are kept as a profile tree at
 * Configurations/Global under the MatNorm product. GetGlobalConfig starts from defaults and adds
 * one Polynom entry per distinct database named by the product kits. It then overlays whatever the
 * stored tree holds. UpdateGlobalConfig builds a tree of the same shape from the request body and
 * makes sure the parent Configurations node exists. It then deletes the old Global node, writes
 * the new one, and writes the saved node back if that write fails. Profile-service errors become
 * 422 validation problems or problem responses with the client's status code, and anything else
 * becomes 500.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Welletec.Calculations.Web.Server;
using Welletec.Calculations.Web.Server.Features.Configuration;
using Welletec.Calculations.Web.Server.Middleware;
using Welletec.Common;
using Welletec.Common.Web;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Swagger;
using Welletec.Extensions;
using Welletec.Calculations.Web.DataModels;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.Logging;

namespace Welletec.Calculations.Web.Server.Features.Configuration
{
    /// <summary>
    /// Every action is a POST under /api/configurations and needs an authenticated user; the update
    /// also carries AuthorizeAdmin.
    /// </summary>
    [Route("/api/configurations")]
    [ApiController]
    [Authorize]
    [SwaggerTag("Configurations")]
    internal class ConfigurationController(
        ProfilesClient profiles,
        ProductsKitsManager productsKitsManager,
        ILogger<ConfigurationController> logger) : ControllerBase
    {
        private readonly ProfilesClient _Profiles = profiles;
        /// <summary>
        /// Supplies the product kits whose Polynom databases seed the storage list returned by
        /// GetGlobalConfig.
        /// </summary>
        private readonly ProductsKitsManager _ProductsKitsManager = productsKitsManager;
        private readonly ILogger<ConfigurationController> _Logger = logger;

        // Операции.

        /// <summary>
        /// Получение глобальных конфигурационных параметров.
        /// </summary>
        /// <param name="cancellationToken">Объект отмены задачи.</param>
        [HttpPost("global/get")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        public async Task<ActionResult<GlobalConfigDto>> GetGlobalConfig(CancellationToken cancellationToken)
        {
            // These defaults are returned unchanged, apart from the kit storages, whenever the
            // stored tree or parts of it are missing.
            var result = new GlobalConfigDto();

            // Укажем доступные хранилища, независимо от того были ли ранее сохранены их настройки
            _ProductsKitsManager
                .GetProductsKits()
                .Select(item => item.GetProductDatabase(Globals.PolynomId))
                .Where(item => item != null)
                .Distinct()
                .Run(item => result.Polynom.Add(new PolynomConfigDto { Storage = item! }));

            // This is the same path that UpdateGlobalConfig deletes and rewrites, so both actions
            // agree on where the settings live.
            var profilesRequest = new ProfilesRequestDto
            {
                ProductId = Globals.MatNormId,
                Path =
                [
                    "Configurations",
                    "Global"
                ]
            };
            var globalNode = await _Profiles.GetTreeAsync(profilesRequest, cancellationToken);
            // A null tree means no global settings were ever saved, so the client gets the
            // defaults plus the kit-derived storages.
            if (globalNode == null)
            {
                return Ok(result);
            }

            // The value is stored as text and must fit a byte: "4" sets 4, while "300", "-1" or
            // "abc" leave the default in place.
            var decimalPlacesValue = globalNode.Parameters.Find(item => item.Name == "DecimalPlaces")?.Value;
            if (!string.IsNullOrEmpty(decimalPlacesValue) &&
                byte.TryParse(decimalPlacesValue, out var decimalPlaces))
            {
                result.DecimalPlaces = decimalPlaces;
            }

            // Without a Polynom node the storage list stays exactly as seeded from the product
            // kits.
            var polynomNode = globalNode.Nodes.Find(item => item.Name == "Polynom");
            if (polynomNode == null)
            {
                return Ok(result);
            }

            // Each child node's name is a storage name, matching PolynomConfigDto.Storage as
            // written by UpdateGlobalConfig.
            foreach (var storageNode in polynomNode.Nodes)
            {
                var polynomConfig = new PolynomConfigDto { Storage = storageNode.Name };

                var locationsNode = storageNode.Nodes.Find(item => item.Name == "Locations");
                if (locationsNode != null)
                {
                    // When the Locations node or its parameter is absent, the DTO's default
                    // MaterialsAndSortaments value is kept.
                    var locations = locationsNode.Parameters.Find(item => item.Name == "MaterialsAndSortaments")?.Value;
                    if (locations != null)
                    {
                        polynomConfig.Locations.MaterialsAndSortaments = locations;
                    }
                }

                // A stored entry replaces the kit-seeded entry with the same storage name, using a
                // case-sensitive match, and moves to the end of the list. For example, kits [A,B]
                // with a stored tree holding B and C give [A, B(stored), C].
                var item = result.Polynom.Find(item => item.Storage == polynomConfig.Storage);
                if (item != null)
                {
                    result.Polynom.Remove(item);
                }
                result.Polynom.Add(polynomConfig);
            }

            return Ok(result);
        }

        /// <summary>
        /// Обновление глобальных конфигурационных параметров.
        /// </summary>
        /// <param name="config">Конфигурация с глобальными параметрами.</param>
        /// <param name="cancellationToken">Объект отмены задачи.</param>
        [HttpPost("global/update")]
        [Consumes("application/json")]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(ValidationProblemDetails), StatusCodes.Status422UnprocessableEntity)]
        [AuthorizeAdmin]
        public async Task<ActionResult> UpdateGlobalConfig(
            [FromBody] GlobalConfigDto config,
            CancellationToken cancellationToken)
        {
            var globalNode = new ProfileTreeNodeDto { Name = "Global" };

            // DecimalPlaces is written as a Number parameter holding its text form, which
            // GetGlobalConfig parses back with byte.TryParse.
            globalNode.Parameters.Add(new ProfileParameterDto
            {
                Name = "DecimalPlaces",
                ValueType = ProfileParameterValueType.Number,
                Value = config.DecimalPlaces.ToString()
            });

            var polynomNode = new ProfileTreeNodeDto { Name = "Polynom" };

            foreach (var item in config.Polynom)
            {
                // Every storage in the request becomes a node with a single Locations child,
                // mirroring the layout GetGlobalConfig reads.
                var storageNode = new ProfileTreeNodeDto { Name = item.Storage };

                var locationsNode = new ProfileTreeNodeDto { Name = "Locations" };
                locationsNode.Parameters.Add(new ProfileParameterDto
                {
                    Name = "MaterialsAndSortaments",
                    ValueType = ProfileParameterValueType.Guid,
                    Value = item.Locations.MaterialsAndSortaments,
                });
                storageNode.Nodes.Add(locationsNode);

                polynomNode.Nodes.Add(storageNode);
            }
            // An empty Polynom list stores no Polynom node, so a later read falls back to the
            // storages from the product kits.
            if (polynomNode.Nodes.Count > 0)
            {
                globalNode.Nodes.Add(polynomNode);
            }

            try
            {
                var parentNodeRequest = new ProfilesRequestDto
                {
                    ProductId = Globals.MatNormId,
                    Path =
                    [
                        "Configurations"
                    ]
                };
                // The Configurations parent has to exist before Global can be written as its
                // child.
                await _Profiles.EnsureNodeAsync(parentNodeRequest, cancellationToken);

                var profilesRequest = new ProfilesRequestDto
                {
                    ProductId = Globals.MatNormId,
                    Path =
                    [
                        "Configurations",
                        "Global"
                    ]
                };
                // The old Global node is deleted and a new one written, replacing the tree rather
                // than merging; it is read first, so that a failed write puts it back.
                var exists = await _Profiles.ExistsNodeAsync(profilesRequest, cancellationToken);
                // GetTreeAsync may still return null here, in which case there is nothing to write
                // back if the write fails.
                var savedNode = exists ? await _Profiles.GetTreeAsync(profilesRequest, cancellationToken) : null;
                if (exists)
                {
                    await _Profiles.DeleteNodeAsync(profilesRequest, cancellationToken);
                }

                // The write targets the parent path and carries the new Global node as its only
                // child, so Nodes[0] is that node.
                var profilesTreeRequest = new ProfilesTreeNodeRequestDto
                {
                    ProductId = Globals.MatNormId,
                    Path =
                    [
                        "Configurations"
                    ]
                };
                profilesTreeRequest.Nodes.Add(globalNode);

                try
                {
                    await _Profiles.UpdateTreeAsync(profilesTreeRequest, cancellationToken);
                }
                catch when (savedNode != null)
                {
                    // The saved node is written back with CancellationToken.None so the restore
                    // still runs when the request's own token caused the failure; the original
                    // exception then reaches the outer handlers. When no node existed before,
                    // nothing is restored.
                    profilesTreeRequest.Nodes[0] = savedNode;
                    await _Profiles.UpdateTreeAsync(profilesTreeRequest, CancellationToken.None);
                    throw;
                }

                _Logger.LogInformation("Глобальные настройки обновлены.");

                return NoContent();
            }
            catch (WebApiClientException exc)
            {
                _Logger.LogError(exc, Resources.FailedToUpdateGlobalConfiguration);

                // Field-level errors from the profile service are copied key by key into a model
                // state and returned as 422.
                if (exc.ValidationErrors != null)
                {
                    var modelState = new ModelStateDictionary();
                    exc.ValidationErrors
                        .Run(item => item.Value
                            .Run(error => modelState.AddModelError(item.Key, error)));

                    return ValidationProblem(statusCode: StatusCodes.Status422UnprocessableEntity, modelStateDictionary: modelState);
                }

                // Other profile-service failures pass the remote status code through.
                return Problem(Resources.FailedToUpdateGlobalConfiguration, statusCode: exc.StatusCode);
            }
            catch (Exception exc)
            {
                _Logger.LogError(exc, Resources.FailedToUpdateGlobalConfiguration);

                // Any other exception, including cancellation, is reported as 500.
                return Problem(Resources.FailedToUpdateGlobalConfiguration, statusCode: StatusCodes.Status500InternalServerError);
            }
        }
    }
}
