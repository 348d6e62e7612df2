// Stand-in for the maker's general extension Welletec.ObjectExtensions.Do.
namespace Welletec;

/// <summary>Расширения для любых объектов.</summary>
public static class ObjectExtensions
{
	/// <summary>Выполнение действия над объектом и возврат этого же объекта.</summary>
	public static T Do<T>( this T item, Action<T> action )
	{
		action( item );
		return item;
	}
}

/// <summary>Недопустимый аргумент типа обобщенного класса или метода.</summary>
public class GenericArgumentException( string message ) : ArgumentException( message );
