// Stand-in for the maker's markup extension (Welletec.Avalonia.MarkupExtensions.Singleton): one shared instance of the
// given type (a value converter, mostly) for every use in XAML.
using System.Collections.Concurrent;
using Avalonia.Markup.Xaml;

namespace Welletec.Avalonia.MarkupExtensions;

/// <summary>Возвращает единственный экземпляр указанного типа.</summary>
public class SingletonExtension : MarkupExtension
{
	private static readonly ConcurrentDictionary<Type, object> _Instances = new();

	public SingletonExtension()
	{
	}

	public SingletonExtension(Type type)
	{
		Type = type;
	}

	/// <summary>Тип экземпляра.</summary>
	public Type? Type { get; set; }

	public override object ProvideValue(IServiceProvider serviceProvider)
	{
		ArgumentNullException.ThrowIfNull(Type);
		return _Instances.GetOrAdd(Type, type => Activator.CreateInstance(type, true)!);
	}
}
