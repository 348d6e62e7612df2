// Stand-in for the maker's Welletec.Data enums Edge and SerializationFormat.
namespace Welletec.Data;

/// <summary>Сторона (край) прямоугольной области.</summary>
public enum Edge
{
	Left,
	Top,
	Right,
	Bottom
}

/// <summary>Формат сериализации данных.</summary>
public enum SerializationFormat
{
	/// <summary>Двоичный.</summary>
	Binary,
	/// <summary>XML с отступами.</summary>
	Xml,
	/// <summary>XML без отступов.</summary>
	XmlCompact,
	/// <summary>JSON.</summary>
	Json,
	/// <summary>Двоичный JSON.</summary>
	Bson
}
