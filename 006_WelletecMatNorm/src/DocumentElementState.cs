namespace Welletec.MatNorm;

/// <summary>
/// Состояние.
/// </summary>
public enum DocumentElementState
{
    /// <summary>
    /// Обычный.
    /// </summary>
    Normal = 0,

    /// <summary>
    /// Новый.
    /// </summary>
    New,

    /// <summary>
    /// Изменён.
    /// </summary>
    Changed,

    /// <summary>
    /// Отмечен как удалён.
    /// </summary>
    Destroyed,
}
