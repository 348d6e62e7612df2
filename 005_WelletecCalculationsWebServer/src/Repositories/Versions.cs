namespace Welletec.Calculations.Web.Server.Repositories;

/// <summary> Версии структуры хранилища данных </summary>
internal static class Versions
{
	/// <summary> Текущая версия (её записывает последний шаг обновления, Version40To24101Updater) </summary>
	public static readonly Version Current = new(24, 1, 0, 1);
}
