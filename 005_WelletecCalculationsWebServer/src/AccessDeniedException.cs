namespace Welletec.Calculations.Web.Server;

/// <summary>
/// Исключение, возникающее при отсутствии у пользователя прав на выполнение запроса (ответ 403).
/// </summary>
public class AccessDeniedException : Exception
{
	public AccessDeniedException()
		: base("Доступ запрещён.")
	{ }
}
