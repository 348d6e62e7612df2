namespace Welletec.MatNorm;

/// <summary>
/// Журнал сообщений модуля.
/// </summary>
public static class Logger
{
    /// <summary>
    /// Инициализирует журнал сообщений.
    /// </summary>
    static Logger()
    {
        // The static constructor runs once, before the first use of Current, and Current never
        // changes after that.
        Current = LoggerBase.Create("matnorm");
    }

    /// <summary>
    /// Возвращает текущий журнал сообщений.
    /// </summary>
    public static LoggerBase Current { get; }
}
