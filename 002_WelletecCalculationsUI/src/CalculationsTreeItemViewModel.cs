using Welletec.Avalonia;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.Web.DataModels;
using Welletec.Collections;
using Avalonia;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Welletec.Calculations.UI;

/// <summary>
/// Элемент дерева расчётов: группа или расчёт. Дочерние элементы группы загружаются с сервера при
/// первом раскрытии, до этого вместо них в списке лежит элемент-заглушка.
/// </summary>
internal class CalculationsTreeItemViewModel : ViewModelBase
{
    private readonly ILogger _Logger = Log.ForContext<CalculationsTreeItemViewModel>();
    private readonly CalculationDto _DataSource;
    private readonly ExecutionContext _Context;
    private bool _IsExpanded;
    private bool _IsExpanding;

    /// <param name="dataSource">Расчёт или группа.</param>
    /// <param name="parentItem">Родительский элемент; <see langword="null"/> для элементов верхнего уровня.</param>
    /// <param name="context">Контекст выполнения.</param>
    /// <param name="withoutChildren">Дочерних элементов нет или загружать их не нужно (расчёт или только что созданная группа).</param>
    public CalculationsTreeItemViewModel(CalculationDto dataSource, CalculationsTreeItemViewModel? parentItem, ExecutionContext context, bool withoutChildren)
    {
        _DataSource = dataSource;
        _Context = context;
        ParentItem = parentItem;
        Items = new SortedObservableCollection<CalculationsTreeItemViewModel>(new CalculationsTreeItemViewModelComparer());
        Items.MonitoredParameters.Add(nameof(Name));
        if (!withoutChildren && !dataSource.IsFinal)
            Items.Add(new CalculationsTreeItemViewModel(this));
    }

    /// <summary>
    /// Создаёт элемент-заглушку, обозначающий ещё не загруженные дочерние элементы.
    /// </summary>
    private CalculationsTreeItemViewModel(CalculationsTreeItemViewModel parentItem)
    {
        _DataSource = new CalculationDto() { IsFinal = true };
        ParentItem = parentItem;
        IsDummy = true;
        Items = new SortedObservableCollection<CalculationsTreeItemViewModel>(new CalculationsTreeItemViewModelComparer());
    }

    public Guid Id => _DataSource.Id;

    public string Name => _DataSource.Name;

    public bool IsFinal => _DataSource.IsFinal;

    public bool IsDummy { get; }

    public CalculationsTreeItemViewModel? ParentItem { get; }

    public SortedObservableCollection<CalculationsTreeItemViewModel> Items { get; }

    public bool IsExpanding
    {
        get => _IsExpanding;
        private set => SetField(ref _IsExpanding, value);
    }

    public bool IsExpanded
    {
        get => _IsExpanded;
        set
        {
            if (SetField(ref _IsExpanded, value) && value && Items.Any(item => item.IsDummy))
                _ = LoadChildrenAsync();
        }
    }

    public CalculationDto ToCalculation() => _DataSource;

    /// <summary>
    /// Переносит в элемент изменённые данные расчёта.
    /// </summary>
    public void ApplyCalculationData(CalculationDto calculation)
    {
        _DataSource.Name = calculation.Name;
        _DataSource.Description = calculation.Description;
        _DataSource.Slide = calculation.Slide;
        OnPropertyChanged(nameof(Name));
    }

    private async Task LoadChildrenAsync()
    {
        if (IsExpanding)
            return;
        IsExpanding = true;
        try
        {
            var children = await _Context.Directory.Calculations.GetMultipleAsync(new CalculationsRequestDto() { ParentId = Id, WithPath = true });
            Items.Clear();
            foreach (var child in children)
                Items.Add(new CalculationsTreeItemViewModel(child, this, _Context, child.IsFinal));
        }
        catch (Exception ex)
        {
            _Logger.Error(ex, "Не удалось загрузить дочерние расчёты для {CalculationName}", Name);
            IsExpanded = false;
            await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex);
        }
        finally
        {
            IsExpanding = false;
        }
    }
}
