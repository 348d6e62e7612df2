namespace Welletec.Calculations.UI;

/// <summary>
/// Режим отображения таблицы в <see cref="DataTableView"/>.
/// </summary>
internal enum DataTableViewMode
{
    /// <summary>Только просмотр.</summary>
    ReadOnly,
    /// <summary>Выбор значения ячейки.</summary>
    SelectValue,
    /// <summary>Редактирование ячеек.</summary>
    Edit
}
