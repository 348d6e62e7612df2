// Stand-in for the maker's web client exceptions: Welletec.Common.Web.Client.WebApiClientException (an error answer of a web API)
// and Welletec.Common.Web.ValidationException (an answer saying the sent data is invalid, with the errors per field).
namespace Welletec.Common.Web.Client
{
	/// <summary>Ошибка, возвращенная веб-сервисом.</summary>
	public class WebApiClientException : Exception
	{
		/// <summary>Создание исключения.</summary>
		/// <param name="statusCode">Код состояния HTTP.</param>
		/// <param name="message">Сообщение об ошибке.</param>
		/// <param name="validationErrors">Ошибки проверки данных по полям, если сервис их вернул.</param>
		public WebApiClientException( int statusCode, string message, IDictionary<string, IEnumerable<string>>? validationErrors = null )
			: base( message )
		{
			this.StatusCode = statusCode;
			this.ValidationErrors = validationErrors;
		}

		/// <summary>Код состояния HTTP.</summary>
		public int StatusCode { get; }
		/// <summary>Ошибки проверки данных по полям, если сервис их вернул.</summary>
		public IDictionary<string, IEnumerable<string>>? ValidationErrors { get; }
	}
}

namespace Welletec.Common.Web
{
	using Welletec.Common.Web.Client;

	/// <summary>Веб-сервис отклонил переданные данные как неверные.</summary>
	public class ValidationException : WebApiClientException
	{
		/// <summary>Создание исключения.</summary>
		/// <param name="statusCode">Код состояния HTTP.</param>
		/// <param name="message">Сообщение об ошибке.</param>
		/// <param name="errors">Ошибки по полям.</param>
		public ValidationException( int statusCode, string message, IDictionary<string, string[]>? errors )
			: base( statusCode, message, errors?.ToDictionary( item => item.Key, item => (IEnumerable<string>)item.Value ) )
		{
			this.Errors = errors;
		}

		/// <summary>Ошибки по полям (имя поля - сообщения).</summary>
		public IDictionary<string, string[]>? Errors { get; }
	}
}
