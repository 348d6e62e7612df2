// Stand-in for the maker's shared strings class Welletec.Resources (texts in the embedded Resources.resx beside it).
using System.Globalization;
using System.Resources;

namespace Welletec;

/// <summary>Общие строковые ресурсы.</summary>
public static class Resources
{
	private static ResourceManager? _ResourceManager;

	/// <summary>Диспетчер ресурсов.</summary>
	public static ResourceManager ResourceManager => _ResourceManager ??= new ResourceManager( "Welletec.Resources", typeof( Resources ).Assembly );
	/// <summary>Язык ресурсов (по умолчанию - язык интерфейса).</summary>
	public static CultureInfo? Culture { get; set; }

	/// <summary>Конфигурации</summary>
	public static string Configurations => ResourceManager.GetString( nameof( Configurations ), Culture )!;
	/// <summary>Копировать</summary>
	public static string Copy => ResourceManager.GetString( nameof( Copy ), Culture )!;
	/// <summary>Вырезать</summary>
	public static string Cut => ResourceManager.GetString( nameof( Cut ), Culture )!;
	/// <summary>Параметры подключения к базе данных не заданы.</summary>
	public static string DatabaseConnectionParametersAreNotSet => ResourceManager.GetString( nameof( DatabaseConnectionParametersAreNotSet ), Culture )!;
	/// <summary>Удалить</summary>
	public static string Delete => ResourceManager.GetString( nameof( Delete ), Culture )!;
	/// <summary>Описание</summary>
	public static string Description => ResourceManager.GetString( nameof( Description ), Culture )!;
	/// <summary>Обозначение</summary>
	public static string Designation => ResourceManager.GetString( nameof( Designation ), Culture )!;
	/// <summary>Скрытый</summary>
	public static string Invisible => ResourceManager.GetString( nameof( Invisible ), Culture )!;
	/// <summary>Единица измерения</summary>
	public static string MeasurementUnit => ResourceManager.GetString( nameof( MeasurementUnit ), Culture )!;
	/// <summary>Переместить вниз</summary>
	public static string MoveDown => ResourceManager.GetString( nameof( MoveDown ), Culture )!;
	/// <summary>Переместить вверх</summary>
	public static string MoveUp => ResourceManager.GetString( nameof( MoveUp ), Culture )!;
	/// <summary>Наименование</summary>
	public static string Name => ResourceManager.GetString( nameof( Name ), Culture )!;
	/// <summary>Нет</summary>
	public static string No => ResourceManager.GetString( nameof( No ), Culture )!;
	/// <summary>Вставить</summary>
	public static string Paste => ResourceManager.GetString( nameof( Paste ), Culture )!;
	/// <summary>Путь к файлу.</summary>
	public static string PathToFile => ResourceManager.GetString( nameof( PathToFile ), Culture )!;
	/// <summary>Свойство</summary>
	public static string Property => ResourceManager.GetString( nameof( Property ), Culture )!;
	/// <summary>Значение</summary>
	public static string Value => ResourceManager.GetString( nameof( Value ), Culture )!;
	/// <summary>Значение имеет неверный формат.</summary>
	public static string ValueHasIncorrectFormat => ResourceManager.GetString( nameof( ValueHasIncorrectFormat ), Culture )!;
	/// <summary>Значение должно быть в диапазоне от {0} до {1}.</summary>
	public static string ValueMustBeInRange => ResourceManager.GetString( nameof( ValueMustBeInRange ), Culture )!;
	/// <summary>Значение обязательно.</summary>
	public static string ValueRequired => ResourceManager.GetString( nameof( ValueRequired ), Culture )!;
	/// <summary>Видимость</summary>
	public static string Visibility => ResourceManager.GetString( nameof( Visibility ), Culture )!;
	/// <summary>Видимый</summary>
	public static string Visible => ResourceManager.GetString( nameof( Visible ), Culture )!;
	/// <summary>Да</summary>
	public static string Yes => ResourceManager.GetString( nameof( Yes ), Culture )!;
}
