/*
 * Builds an OperationExecutionContext for the current HTTP request. CreateAsync strips the bearer
 * prefix from the caller's authorization header and resolves the products kit named by the
 * caller's "pkid" claim. It then passes the stripped token, server identifier and common server
 * address to ServerAccessTokenFactory.Create and opens a new Repository from the DbContext
 * factory. A missing HttpContext or a missing, malformed or unknown kit id throws
 * InvalidOperationException before any token is requested or database context is opened.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Welletec.Calculations.Web.Server.Configuration;
using Welletec.Calculations.Web.Server.Features.Configuration;
using Welletec.Calculations.Web.Server.Repositories;

using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

namespace Welletec.Calculations.Web.Server
{
	/// <summary> Фабрика создания контекста операции </summary>
	class OperationExecutionContextFactory
	{
		/// <summary> Контектс Http-запроса </summary>
		private readonly IHttpContextAccessor _HttpContextAccessor;


		/// <summary> Фабрика для создания клиентов запросов к другим ресурсам </summary>
		private readonly IHttpClientFactory _HttpClientFactory;


		/// <summary> Фабрика создания контекста базы данных </summary>
		private readonly IDbContextFactory<Repository> _RepositoryFactory;


		/// <summary> Конфигурация сервера </summary>
		private readonly ServerConfig _ServerConfig;

		private readonly ProductsKitsManager _ProductsKitsManager;


		/// <summary> Конструктор класса </summary>
		public OperationExecutionContextFactory(IHttpContextAccessor httpContextAccessor, IHttpClientFactory httpClientFactory, ServerConfig serverConfig, 
			ProductsKitsManager productsKitsManager, IDbContextFactory<Repository> repositoryFactory)
		{
			_HttpContextAccessor = httpContextAccessor;
			_HttpClientFactory = httpClientFactory;
			_ServerConfig = serverConfig;
			_RepositoryFactory = repositoryFactory;
			_ProductsKitsManager = productsKitsManager;
		}

		/// <summary> Создать контекст выполенния операций </summary>
		public async Task<OperationExecutionContext> CreateAsync(CancellationToken cancellationToken)
		{
			if (_HttpContextAccessor.HttpContext is null)
				throw new InvalidOperationException("Failed to get HttpContext");

			// Replace removes every occurrence of "Bearer ", not only a leading one; a header
			// without that prefix passes through unchanged, and a missing header yields an empty
			// string.
			var authHeader = _HttpContextAccessor.HttpContext.GetAuthorization().Replace("Bearer ", string.Empty);

			var commonServerAddress = _ServerConfig.CommonServer.LocalAddress;

			var serverId = _ServerConfig.Identifier;

			// A claim value such as "abc" passes the empty check below but then fails TryParse, so
			// each case gets its own error message.
			string productsKitId = _HttpContextAccessor.HttpContext.User?.Claims.FirstOrDefault(item => item.Type == "pkid")?.Value;
			if (string.IsNullOrEmpty(productsKitId))
				throw new InvalidOperationException(Resources.ProductsKitIdNotSpecified);

			if (Guid.TryParse(productsKitId, out var productsKitGuid) == false)
				throw new InvalidOperationException(Resources.ProductsKitIdHasInvalidFormat);

			var selectedProductsKit = _ProductsKitsManager.GetProductsKit(productsKitGuid) ?? throw new InvalidOperationException(Resources.ProductsKitNotFound);

			// This runs only after the kit is resolved, so a bad claim never reaches the token
			// request.
			var newAccessToken = await ServerAccessTokenFactory.Create(authHeader, serverId, commonServerAddress, cancellationToken);

			// The repository is created last and handed to the context, whose Dispose releases it,
			// so the caller must dispose the returned context.
			Repository repository = await _RepositoryFactory.CreateDbContextAsync(cancellationToken);

			return new OperationExecutionContext
			{
				AccessToken = newAccessToken, HttpClientFactory = _HttpClientFactory, 
				ProductsKit = selectedProductsKit, Repository = repository
			};
		}
	}
}
