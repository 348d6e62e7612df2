// Stand-in for the maker's integration exceptions, which no registry serves: only the members this project uses.
namespace Welletec.Common.Web.Integration;

/// <summary>
/// Пользователь отменил вход.
/// </summary>
public class AuthenticationCancelledException() : Exception("Вход отменён пользователем.");

/// <summary>
/// Пользователю отказано в доступе.
/// </summary>
public class AccessDeniedException(string message) : Exception(message);

/// <summary>
/// Уже запущен другой экземпляр приложения.
/// </summary>
public class SecondAppInstanceException() : Exception("Приложение уже запущено.");
