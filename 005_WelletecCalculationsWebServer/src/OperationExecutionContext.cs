using System;
using System.Net.Http;

using Welletec.Calculations.Web.Server.Features.Configuration;
using Welletec.Calculations.Web.Server.Repositories;

namespace Welletec.Calculations.Web.Server
{
	/// <summary> Контекст выполнения операции </summary>
	sealed class OperationExecutionContext : IDisposable
	{
		private bool _Disposed;


		/// <summary> Аутентификационный токен для выполнения запросов в серверы </summary>
		public required string AccessToken { get; init; }


		/// <summary> Фабрика для создания клиентов запросов к другим ресурсам </summary>
		public required IHttpClientFactory HttpClientFactory { get; init; }

		/// <summary> Комплекты продуктов </summary>
		public required ProductsKit ProductsKit { get; init; }


		/// <summary> Репозиторий базы данных </summary>
		public required Repository Repository { get; init; }


		/// <summary> Освободить ресурсы </summary>
		public void Dispose()
		{
			// Repeated Dispose calls are no-ops.
			if (_Disposed)
				return;

			_Disposed = true;

			// Only the repository is owned by this context. The client factory and products kit
			// are shared and are not disposed here.
			Repository.Dispose();
		}
	}
}
