// Stand-in for the maker's units-of-measure directory, which no registry serves: only the members this project calls.
// Its data is the units JSON of the Polynom server (see stubs/PolynomServer, POST api/v1/measure/get-all):
// {natures: [{id, name, basicUnitId, units: [{id, designation, name, factor, offset}]}]}, value in the basic unit = value * factor + offset.
using System.Text.Json;

namespace Welletec.Measurements;

/// <summary>
/// Справочник единиц измерения.
/// </summary>
public class UnitsDirectory
{
    /// <summary>
    /// Файл единиц измерения рядом с исполняемым файлом, который читает <see cref="InitializeAsync"/>.
    /// </summary>
    public const string UnitsFileName = "Units.json";

    private UnitsDirectory(List<Nature> natures)
    {
        Natures = natures;
    }

    /// <summary>
    /// Текущий справочник (пуст до инициализации).
    /// </summary>
    public static UnitsDirectory Instance { get; private set; } = new([]);

    /// <summary>
    /// Роды величин.
    /// </summary>
    public IReadOnlyList<Nature> Natures { get; }

    /// <summary>
    /// Возвращает род величины по идентификатору или null.
    /// </summary>
    public Nature? FindNature(string id) => Natures.FirstOrDefault(item => string.Equals(item.Id, id, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Возвращает единицу измерения по идентификатору или null.
    /// </summary>
    public Unit? FindUnit(string id) => Natures.SelectMany(item => item.Units).FirstOrDefault(item => string.Equals(item.Id, id, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Заполняет справочник из JSON единиц измерения сервера ПОЛИНОМ:MDM.
    /// </summary>
    public static void Initialize(string json)
    {
        var data = JsonSerializer.Deserialize<UnitsData>(json, JsonSerializerOptions.Web)
                   ?? throw new InvalidOperationException("Данные справочника единиц измерения пусты.");
        Instance = new UnitsDirectory(data.Natures.Select(item => item.ToNature()).ToList());
    }

    /// <summary>
    /// Заполняет справочник, если он ещё пуст, из файла <see cref="UnitsFileName"/> рядом с исполняемым файлом;
    /// без файла справочник остаётся пустым.
    /// </summary>
    public static async Task InitializeAsync(CancellationToken cancellationToken = default)
    {
        var path = Path.Combine(AppContext.BaseDirectory, UnitsFileName);
        if (Instance.Natures.Count == 0 && File.Exists(path))
        {
            Initialize(await File.ReadAllTextAsync(path, cancellationToken));
        }
    }

    private sealed record UnitsData(List<NatureData> Natures);

    private sealed record NatureData(string Id, string Name, string BasicUnitId, List<UnitData> Units)
    {
        public Nature ToNature()
        {
            var nature = new Nature(Id, Name);
            nature.SetUnits(Units.Select(item => new Unit(item.Id, item.Designation, item.Name, item.Factor, item.Offset, nature)).ToList(), BasicUnitId);
            return nature;
        }
    }

    private sealed record UnitData(string Id, string Designation, string Name, double Factor, double Offset);
}

/// <summary>
/// Род величины (длина, масса…) с его единицами измерения.
/// </summary>
public class Nature
{
    internal Nature(string id, string name)
    {
        Id = id;
        Name = name;
    }

    public string Id { get; }

    public string Name { get; }

    /// <summary>
    /// Основная единица измерения, в которой хранятся значения.
    /// </summary>
    public Unit BasicUnit { get; private set; }

    public IReadOnlyList<Unit> Units { get; private set; } = [];

    internal void SetUnits(List<Unit> units, string basicUnitId)
    {
        Units = units;
        BasicUnit = units.FirstOrDefault(item => item.Id == basicUnitId)
                    ?? throw new InvalidOperationException($"Основная единица \"{basicUnitId}\" рода величины \"{Name}\" не найдена.");
    }

    public override string ToString() => Name;
}

/// <summary>
/// Единица измерения.
/// </summary>
public class Unit
{
    internal Unit(string id, string designation, string name, double factor, double offset, Nature nature)
    {
        Id = id;
        Designation = designation;
        Name = name;
        Factor = factor;
        Offset = offset;
        Nature = nature;
    }

    /// <summary>
    /// Идентификатор: "V" и 32 шестнадцатеричных символа.
    /// </summary>
    public string Id { get; }

    /// <summary>
    /// Обозначение (мм, кг…).
    /// </summary>
    public string Designation { get; }

    public string Name { get; }

    /// <summary>
    /// Множитель перевода в основную единицу.
    /// </summary>
    public double Factor { get; }

    /// <summary>
    /// Смещение перевода в основную единицу.
    /// </summary>
    public double Offset { get; }

    public Nature Nature { get; }

    /// <summary>
    /// "True", если это основная единица своего рода величины.
    /// </summary>
    public bool IsBasic => Nature.BasicUnit == this;

    /// <summary>
    /// Переводит значение между основной единицей и этой единицей.
    /// </summary>
    /// <param name="value">Значение.</param>
    /// <param name="toBasic">"True": значение задано в основной единице и переводится в эту; "False": обратно.</param>
    // Every caller passes true to show a stored (basic) value in this unit and false to store it back.
    public double Convert(double value, bool toBasic) => toBasic ? (value - Offset) / Factor : value * Factor + Offset;

    public override string ToString() => Designation;
}
