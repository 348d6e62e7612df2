// Stand-in for the maker's extension methods in Welletec.Extensions (numbers, exceptions, sequences, lists, assembly resources).
using System.Globalization;
using System.Reflection;

namespace Welletec.Extensions;

/// <summary>Расширения для чисел.</summary>
public static class DoubleExtensions
{
	/// <summary>Допустимая погрешность сравнения.</summary>
	public const double Epsilon = 1e-10;

	/// <summary>Сравнение чисел с точностью до <see cref="Epsilon"/>.</summary>
	public static bool AlmostEquals( this double value, double other )
		=> value.Equals( other ) || Math.Abs( value - other ) <= Epsilon;

	/// <summary>Запись числа полностью, без экспоненты.</summary>
	public static string ToLongString( this double value, IFormatProvider? provider = null )
		=> value.ToString( "0.###################", provider ?? CultureInfo.CurrentCulture );
}

/// <summary>Расширения для исключений.</summary>
public static class ExceptionExtensions
{
	/// <summary>Сообщение исключения вместе с сообщениями вложенных исключений (каждое с новой строки).</summary>
	public static string GetMessage( this Exception exception )
	{
		var messages = new List<string>();
		for( var item = exception; item is not null; item = item.InnerException )
			if( !string.IsNullOrWhiteSpace( item.Message ) && !messages.Contains( item.Message ) )
				messages.Add( item.Message );
		return string.Join( Environment.NewLine, messages );
	}
}

/// <summary>Расширения для коллекций.</summary>
public static class EnumerableExtensions
{
	/// <summary>Выполнение действия для каждого элемента последовательности.</summary>
	public static void Run<T>( this IEnumerable<T> items, Action<T> action )
	{
		foreach( var item in items )
			action( item );
	}

	/// <summary>Индекс элемента в последовательности либо -1, если его там нет.</summary>
	public static int IndexOf<T>( this IEnumerable<T> items, T item )
	{
		var index = 0;
		foreach( var current in items )
		{
			if( EqualityComparer<T>.Default.Equals( current, item ) ) return index;
			index++;
		}
		return -1;
	}

	/// <summary>Элемент списка, следующий за указанным, а если его нет - предыдущий; иначе значение по умолчанию.</summary>
	public static T? NextOrPreviousOrDefault<T>( this IList<T> items, T item )
	{
		var index = items.IndexOf( item );
		if( index < 0 ) return default;
		if( index + 1 < items.Count ) return items[index + 1];
		return index > 0 ? items[index - 1] : default;
	}

	/// <summary>Элемент списка, следующий за указанным; иначе значение по умолчанию.</summary>
	public static T? NextOrDefault<T>( this IList<T> items, T item )
	{
		var index = items.IndexOf( item );
		return index >= 0 && index + 1 < items.Count ? items[index + 1] : default;
	}

	/// <summary>Элемент списка, предшествующий указанному; иначе значение по умолчанию.</summary>
	public static T? PreviousOrDefault<T>( this IList<T> items, T item )
	{
		var index = items.IndexOf( item );
		return index > 0 ? items[index - 1] : default;
	}
}

/// <summary>Расширения для сборок.</summary>
public static class AssemblyExtensions
{
	/// <summary>Текст встроенного ресурса сборки.</summary>
	/// <param name="assembly">Сборка.</param>
	/// <param name="path">Путь к файлу ресурса в проекте (через "\" или "/").</param>
	/// <exception cref="FileNotFoundException">Если ресурса нет.</exception>
	public static string GetTextResource( this Assembly assembly, string path )
	{
		var suffix = path.Replace( '\\', '.' ).Replace( '/', '.' );
		var name = assembly.GetManifestResourceNames()
			.FirstOrDefault( item => item == suffix || item.EndsWith( "." + suffix, StringComparison.OrdinalIgnoreCase ) )
			?? throw new FileNotFoundException( path );
		using var reader = new StreamReader( assembly.GetManifestResourceStream( name )! );
		return reader.ReadToEnd();
	}
}
