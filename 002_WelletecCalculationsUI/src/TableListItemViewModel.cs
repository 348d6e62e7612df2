using Welletec.Calculations.Web.DataModels;
using System;

namespace Welletec.Calculations.UI;

/// <summary>
/// Модель представления элемента, соответствующего одному объекту, имеющему табличные значения.
/// </summary>
internal class TableListItemViewModel : ObservableObject
{
    private readonly TableDto _DataSource;
    private readonly ExecutionContext _Context;

    /// <summary>
    /// Инициализирует экземпляр класса <see cref="TableListItemViewModel"/>.
    /// </summary>
    /// <param name="dataSource">Источник данных</param>
    /// <param name="executionContext">Контекст выполнения.</param>
    public TableListItemViewModel(TableDto dataSource, ExecutionContext executionContext)
    {
        _DataSource = dataSource;
        _Context = executionContext;
    }

    /// <summary>
    /// Получает имя представляемого объекта.
    /// </summary>
    public string Name
    {
        get { return _DataSource.Name; }
    }

    /// <summary>
    /// Получает идентификатор представляемого объекта.
    /// </summary>
    public Guid Id
    {
        get { return _DataSource.Id; }
    }

    /// <summary>
    /// Получает идентификатор единицы измерения.
    /// </summary>
    public string? MeasurementsUnitId
    {
        get { return _DataSource.MeasurementsUnitId; }
    }

    /// <summary>
    /// Превращает элемент в объект.
    /// </summary>
    /// <returns>Возвращает объект.</returns>
    public TableDto ToTable()
    {
        // Returns the same instance rather than a copy, so changes to it show up in this item.
        return _DataSource;
    }

    /// <summary>
    /// Обновляет имя объекта в элементе.
    /// </summary>
    /// <param name="table">Обновлённый объект.</param>
    public void ApplyTableData(TableDto table)
    {
        // Both fields are updated, but only Name raises a change notification.
        _DataSource.Name = table.Name;
        _DataSource.MeasurementsUnitId = table.MeasurementsUnitId;
        OnPropertyChanged(nameof(Name));
    }
}
