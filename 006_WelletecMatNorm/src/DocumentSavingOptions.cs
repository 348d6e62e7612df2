using System;

namespace Welletec.MatNorm;

/// <summary>
/// Флаги для сохранения нормативного документа.
/// </summary>
[Flags]
public enum DocumentSavingOptions
{
    /// <summary>
    /// Без параметров.
    /// </summary>
    None = 0,

    /// <summary>
    /// Преобразовать к нормативному документу старого формата.
    /// </summary>
    ToOldFormat = 1 << 0,

    /// <summary>
    /// Состояния сущностей содержимого не будут меняться.
    /// </summary>
    /// <remarks>
    /// При использовании этого флага состояния сущностей будут сохранены. Сущности, которые до
    /// сохранения были помечены как удалённые, однако, будут удалены навсегда.
    /// </remarks>
    LeaveStatesUnchanged = 1 << 1,
}
