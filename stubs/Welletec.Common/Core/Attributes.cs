// Stand-in for the maker's enum attributes Welletec.SymbolAttribute and Welletec.DisplayNameAttribute (resource-backed display name).
using System.Reflection;

namespace Welletec;

/// <summary>Символ (глиф шрифта), которым изображается элемент.</summary>
[AttributeUsage( AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class )]
public sealed class SymbolAttribute( char symbol ) : Attribute
{
	/// <summary>Символ.</summary>
	public char Symbol { get; } = symbol;
}

/// <summary>Отображаемое имя, которое берется из строкового свойства класса ресурсов.</summary>
[AttributeUsage( AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Event )]
public sealed class DisplayNameAttribute( Type resourceType, string resourceName ) : System.ComponentModel.DisplayNameAttribute
{
	/// <summary>Класс ресурсов.</summary>
	public Type ResourceType { get; } = resourceType;
	/// <summary>Имя строкового свойства в классе ресурсов.</summary>
	public string ResourceName { get; } = resourceName;
	/// <summary>Отображаемое имя (текст ресурса, а если его нет - имя ресурса).</summary>
	public override string DisplayName
		=> this.ResourceType.GetProperty( this.ResourceName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic )?.GetValue( null ) as string
			?? this.ResourceName;
}
