namespace Welletec.Calculations.Web.Server.Repositories.Entities;

/// <summary> Расчёт (узел дерева расчётов) </summary>
public class Calculation
{
	public Guid Id { get; set; }
	public Guid? ParentId { get; set; }
	public string Name { get; set; } = string.Empty;
	public string? Description { get; set; }
	public byte[]? Slide { get; set; }
	public bool IsFinal { get; set; }

	public Calculation? Parent { get; set; }
	public List<Calculation> Children { get; set; } = [];
	public List<Parameter> Parameters { get; set; } = [];
	public List<Requirement> Requirements { get; set; } = [];
}

/// <summary> Параметр расчёта; источник значения хранится в JSON </summary>
public class Parameter
{
	public Guid Id { get; set; }
	public Guid CalculationId { get; set; }
	public string Name { get; set; } = string.Empty;
	public string? Description { get; set; }
	public string Designation { get; set; } = string.Empty;
	public ParameterValueType ValueType { get; set; }
	public ValueSourceType ValueSourceType { get; set; }
	public string ValueSource { get; set; } = string.Empty;
	public bool IsVisible { get; set; }
	public int OrderStep { get; set; }

	public Calculation? Calculation { get; set; }
}

/// <summary> Требование расчёта (имя и значение) </summary>
public class Requirement
{
	public Guid Id { get; set; }
	public Guid CalculationId { get; set; }
	public string Name { get; set; } = string.Empty;
	public string? Value { get; set; }

	public Calculation? Calculation { get; set; }
}

/// <summary> Расчётная таблица; содержимое хранится в JSON </summary>
public class Table
{
	public Guid Id { get; set; }
	public string Name { get; set; } = string.Empty;
	public string Content { get; set; } = string.Empty;
	public string? MUnitId { get; set; }
}

/// <summary> Служебная запись хранилища (например, версия) </summary>
public class Metadata
{
	public string Name { get; set; } = string.Empty;
	public string Value { get; set; } = string.Empty;
}
