// Stand-in for the maker's Welletec.Common.Web.UrlBuilder: builds an absolute or relative URL segment by segment.
namespace Welletec.Common.Web;

/// <summary>Построитель адреса URL.</summary>
public sealed class UrlBuilder
{
	private readonly List<string> _Segments;
	private readonly string _Prefix;
	private readonly string _Query;

	private UrlBuilder( string prefix, IEnumerable<string> segments, string query )
	{
		this._Prefix = prefix;
		this._Segments = [.. segments];
		this._Query = query;
	}

	/// <summary>Разбор адреса (абсолютного или относительного).</summary>
	/// <param name="url">Адрес.</param>
	public static UrlBuilder Parse( string url )
	{
		var query = string.Empty;
		var index = url.IndexOfAny( ['?', '#'] );
		if( index >= 0 )
		{
			query = url[index..];
			url = url[..index];
		}
		var prefix = string.Empty;
		var schemeEnd = url.IndexOf( "://", StringComparison.Ordinal );
		if( schemeEnd >= 0 )
		{
			var authorityEnd = url.IndexOf( '/', schemeEnd + 3 );
			prefix = authorityEnd < 0 ? url : url[..authorityEnd];
			url = authorityEnd < 0 ? string.Empty : url[authorityEnd..];
			prefix += "/";
		}
		else if( url.StartsWith( '/' ) )
			prefix = "/";
		return new UrlBuilder( prefix, url.Split( '/', StringSplitOptions.RemoveEmptyEntries ), query );
	}

	/// <summary>Копия построителя.</summary>
	public UrlBuilder Clone() => new( this._Prefix, this._Segments, this._Query );

	/// <summary>Добавление сегмента пути (экранируется).</summary>
	/// <param name="segment">Сегмент пути.</param>
	/// <returns>Этот же построитель.</returns>
	public UrlBuilder AddPathSegment( string segment )
	{
		this._Segments.Add( Uri.EscapeDataString( segment.Trim( '/' ) ) );
		return this;
	}

	/// <inheritdoc/>
	public override string ToString() => this._Prefix + string.Join( "/", this._Segments ) + this._Query;

	/// <summary>Адрес в виде строки.</summary>
	public static implicit operator string( UrlBuilder builder ) => builder.ToString();
}
