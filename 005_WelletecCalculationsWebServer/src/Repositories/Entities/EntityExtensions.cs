/*
 * Converts repository entities to exchange DTOs and back. Each ToEntity creates an entity carrying
 * only the DTO's Id and hands it to Fill, which copies every other column. Creating a new row and
 * updating a loaded one therefore share the same copy code. Navigation properties (Parent,
 * Children, Parameters, Requirements, Calculation) are never copied in either direction. The
 * parameter value source is the only field that changes form: it is stored as a JSON string and
 * rebuilt through a converter.
 */
using System.Text.Json;
using Welletec.Calculations.Web.Converters;
using Welletec.Calculations.Web.DataModels;

namespace Welletec.Calculations.Web.Server.Repositories.Entities;

/// <summary>
/// Преобразования сущностей хранилища в модели обмена и обратно.
/// </summary>
internal static class EntityExtensions
{
	/// <summary> Чтение источника значения параметра из JSON по полю type </summary>
	private static readonly JsonSerializerOptions _ValueSourceOptions = new() { Converters = { new ValueSourceDtoJsonConverter() } };

	/// <summary>
	/// Only columns are copied. The tree is expressed by ParentId alone, and loaded Children or
	/// Parameters are not carried into the DTO.
	/// </summary>
	public static CalculationDto ToDto(this Calculation entity) => new()
	{
		Id = entity.Id,
		ParentId = entity.ParentId,
		Name = entity.Name,
		Description = entity.Description,
		Slide = entity.Slide,
		IsFinal = entity.IsFinal,
	};

	/// <summary>
	/// ConvertAll keeps the order and count, so an empty list gives an empty list.
	/// </summary>
	public static List<CalculationDto> ToDtoList(this List<Calculation> entities) => entities.ConvertAll(item => item.ToDto());

	/// <summary>
	/// Id is set here and not in Fill, so Fill never changes the key of an entity it updates.
	/// </summary>
	public static Calculation ToEntity(this CalculationDto dto) => new Calculation { Id = dto.Id }.Fill(dto);

	/// <summary>
	/// This is a full overwrite, not a patch. A null Description or Slide in the DTO clears the
	/// stored value.
	/// </summary>
	public static Calculation Fill(this Calculation entity, CalculationDto dto)
	{
		entity.ParentId = dto.ParentId;
		entity.Name = dto.Name;
		entity.Description = dto.Description;
		entity.Slide = dto.Slide;
		entity.IsFinal = dto.IsFinal;
		return entity;
	}

	/// <summary>
	/// The value source is rebuilt from the JSON alone through the converter that picks the derived
	/// type by its type field. The ValueSourceType column is not read back.
	/// </summary>
	public static ParameterDto ToDto(this Parameter entity) => new()
	{
		Id = entity.Id,
		CalculationId = entity.CalculationId,
		Name = entity.Name,
		Designation = entity.Designation,
		Description = entity.Description,
		ValueType = entity.ValueType,
		ValueSource = JsonSerializer.Deserialize<ValueSourceDto>(entity.ValueSource, _ValueSourceOptions)!,
		IsVisible = entity.IsVisible,
		OrderStep = entity.OrderStep,
	};

	public static Parameter ToEntity(this ParameterDto dto) => new Parameter { Id = dto.Id }.Fill(dto);

	/// <summary>
	/// ValueSourceType and ValueSource are both taken from the same dto.ValueSource, so the column
	/// and the JSON describe one source.
	/// </summary>
	public static Parameter Fill(this Parameter entity, ParameterDto dto)
	{
		entity.CalculationId = dto.CalculationId;
		entity.Name = dto.Name;
		entity.Designation = dto.Designation;
		entity.Description = dto.Description;
		entity.ValueType = dto.ValueType;
		entity.ValueSourceType = dto.ValueSource.Type;
		// Serialized as its runtime type, so the derived properties (such as tableId) come first.
		entity.ValueSource = JsonSerializer.Serialize((object)dto.ValueSource);
		entity.IsVisible = dto.IsVisible;
		entity.OrderStep = dto.OrderStep;
		return entity;
	}

	public static RequirementDto ToDto(this Requirement entity) => new()
	{
		Id = entity.Id,
		CalculationId = entity.CalculationId,
		Name = entity.Name,
		Value = entity.Value,
	};

	public static Requirement ToEntity(this RequirementDto dto) => new Requirement { Id = dto.Id }.Fill(dto);

	/// <summary>
	/// Value may be null and is copied as is.
	/// </summary>
	public static Requirement Fill(this Requirement entity, RequirementDto dto)
	{
		entity.CalculationId = dto.CalculationId;
		entity.Name = dto.Name;
		entity.Value = dto.Value;
		return entity;
	}

	/// <summary>
	/// Content is passed through as the stored JSON text without parsing. MUnitId appears as
	/// MeasurementsUnitId.
	/// </summary>
	public static TableDto ToDto(this Table entity) => new()
	{
		Id = entity.Id,
		Name = entity.Name,
		Content = entity.Content,
		MeasurementsUnitId = entity.MUnitId,
	};

	public static List<TableDto> ToDtoList(this List<Table> entities) => entities.ConvertAll(item => item.ToDto());

	public static Table ToEntity(this TableDto dto) => new Table { Id = dto.Id }.Fill(dto);

	/// <summary>
	/// As with the other Fill methods, every column but Id is replaced.
	/// </summary>
	public static Table Fill(this Table entity, TableDto dto)
	{
		entity.Name = dto.Name;
		entity.Content = dto.Content;
		entity.MUnitId = dto.MeasurementsUnitId;
		return entity;
	}
}
