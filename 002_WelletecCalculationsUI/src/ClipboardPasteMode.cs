namespace Welletec.Calculations.UI;

/// <summary>
/// Режим вставки объекта, помещённого в буфер обмена <see cref="ClipboardManager"/>.
/// </summary>
internal enum ClipboardPasteMode
{
    /// <summary>
    /// Копирование.
    /// </summary>
    Copy,

    /// <summary>
    /// Перемещение (объект был вырезан).
    /// </summary>
    Move
}
