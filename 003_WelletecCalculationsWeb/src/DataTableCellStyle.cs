namespace Welletec.Calculations.Web
{
	using Welletec.Calculations.Web.DataModels;
	using Welletec.Extensions;
	using System;
	using System.Drawing;
	using System.Text.RegularExpressions;

	/// <summary>Стиль для таблиц.</summary>
	public sealed class DataTableCellStyle : ObservableObject
	{

		#region Constructors

		/// <summary>Создание стиля.</summary>
		/// <param name="name">Еникальное имя создаваемого стиля.</param>
		/// <param name="table">Таблица, для которой создается стиль.</param>
		/// <exception cref="ArgumentNullException">Пустой или <see langword="null"/> параметр <paramref name="name"/>.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Если имя <paramref name="name"/> содержит символы, отличные от букв, цифр, подчеркивания, пробела и точки.</exception>
		internal DataTableCellStyle( string name, DataTable table )
		{
			if( string.IsNullOrEmpty( name ) ) throw new ArgumentNullException( nameof( name ) );
			// Names may hold only word characters, space and dot.
			if( !_NamePattern.IsMatch( name ) ) throw new ArgumentOutOfRangeException( nameof( name ) );
			//
			this._Name = name;
			this._Background = Color.Transparent;
			this._Foreground = Color.Black;
			this._FontSize = 12.0D;
			this._FontWeight = FONT_WEIGHT_NORMAL;
			this._FontStyle = FONT_STYLE_NORMAL;
			this.Table = table;
		}
		/// <summary>Создание стиля на основании объекта <see cref="DataTableCellStyleDto"/>.</summary>
		/// <param name="data">Объект, содержащий информацию о стиле.</param>
		/// <param name="table">Таблица, для которой создается стиль.</param>
		internal DataTableCellStyle( DataTableCellStyleDto data, DataTable table )
		{
			this._Name = data.Name;

			if( !( string.IsNullOrEmpty( data.Background ) ) )
			{
				// Hex text is read as a packed ARGB integer, with the alpha byte highest.
				int color = int.Parse( data.Background.Replace( "#", string.Empty ), System.Globalization.NumberStyles.HexNumber );
				this._Background = Color.FromArgb( color );
			}
			else
			{
				this._Background = Color.Transparent;
			}

			if( !( string.IsNullOrEmpty( data.Foreground ) ) )
			{
				int color = int.Parse( data.Foreground.Replace( "#", string.Empty ), System.Globalization.NumberStyles.HexNumber );
				this._Foreground = Color.FromArgb( color );
			}
			else
			{
				this._Foreground = Color.Black;
			}

			this._FontSize = data.FontSize;
			this._FontWeight = data.FontWeight;
			this._FontStyle = data.FontStyle;
			this.Table = table;
		}

		#endregion

		/// <summary>Таблица, для которой создается стиль.</summary>
		public DataTable Table { get; internal set; }
		/// <summary>Имя стиля.</summary>
		public string Name => this._Name;
		/// <summary>Цвет фона ячеек.</summary>
		public Color Background
		{
			get => this._Background;
			set
			{
				if( this._Background == value ) return;
				this._Background = value;
				//
				this.OnPropertyChanged( nameof( this.Background ) );
				//
			}
		}
		/// <summary>Размер шрифта.</summary>
		public double FontSize
		{
			get => this._FontSize;
			set
			{
				if( this._FontSize.AlmostEquals( value ) ) return;
				// Negative sizes are clamped to 0.
				this._FontSize = value > 0.0 ? value : 0.0;
				//
				this.OnPropertyChanged( nameof( this.FontSize ) );
				//
			}
		}
		/// <summary>Стиль начертания шрифта: обычный, курсивный, наклонный.</summary>
		public string FontStyle
		{
			get => this._FontStyle;
			set
			{
				if( this._FontStyle == value ) return;
				// Unknown values fall back to "normal", and the stored value is always lower case.
				var style = value.ToLower();
				if( style == FONT_STYLE_OBLIQUE || style == FONT_STYLE_ITALIC || style == FONT_STYLE_NORMAL )
					this._FontStyle = value.ToLower();
				else
					this._FontStyle = FONT_STYLE_NORMAL;
				//
				this.OnPropertyChanged( nameof( this.FontStyle ) );
				//
			}
		}
		/// <summary>Толщина шрифта.</summary>
		public string FontWeight
		{
			get => this._FontWeight;
			set
			{
				if( this._FontWeight == value ) return;
				// Any weight other than the four known keywords falls back to "normal".
				var weight = value.ToLower();
				if( weight == FONT_WEIGHT_BOLD ||
					weight == FONT_WEIGHT_BOLDER ||
					weight == FONT_WEIGHT_LIGHTER ||
					weight == FONT_WEIGHT_NORMAL
				)
					this._FontWeight = value.ToLower();
				else
					this._FontWeight = FONT_WEIGHT_NORMAL;
				//
				this.OnPropertyChanged( nameof( this.FontWeight ) );
				//
			}
		}
		/// <summary>Цвет шрифта.</summary>
		public Color Foreground
		{
			get => this._Foreground;
			set
			{
				if( this._Foreground == value ) return;
				this._Foreground = value;
				//
				this.OnPropertyChanged( nameof( this.Foreground ) );
				//
			}
		}

		/// <summary>Получение объекта, хранящего сериализуемые свойства текущего стиля.</summary>
		/// <returns>Объект, содержащий информацию о текущем стиле.</returns>
		public DataTableCellStyleDto ToDto() => new()
		{
			Name = this._Name,
			Background = this._Background != Color.Transparent ? $"#{this._Background.A:X2}{this._Background.R:X2}{this._Background.G:X2}{this._Background.B:X2}" : string.Empty,
			Foreground = this._Foreground != Color.Black ? $"#{this._Foreground.A:X2}{this._Foreground.R:X2}{this._Foreground.G:X2}{this._Foreground.B:X2}" : string.Empty,
			FontSize = this._FontSize,
			FontWeight = this._FontWeight,
			FontStyle = this._FontStyle,
		};

		#region Implementation

		// Свойства.
		private readonly string _Name;
		private Color _Background;
		private double _FontSize;
		private string _FontStyle;
		private string _FontWeight;
		private Color _Foreground;

		#endregion
		#region Predefined styles
		/// <summary>Имя в коллекции <see cref="DataTableCellStyleCollection"/> для стиля базового типа.</summary>
		public const string BASE_NAME = "base";
		/// <summary>Имя в коллекции <see cref="DataTableCellStyleCollection"/> для стиля типа "чекбокс".</summary>
		public const string CHECK_NAME = "check";
		/// <summary>Имя в коллекции <see cref="DataTableCellStyleCollection"/> для стиля типа "данные".</summary>
		public const string DATA_NAME = "data";
		/// <summary>Имя в коллекции <see cref="DataTableCellStyleCollection"/> для стиля типа комментариев.</summary>
		public const string COMMENT_NAME = "comment";
		#endregion
		// Вспомогательные поля и константы.
		private const string FONT_STYLE_NORMAL = "normal";
		private const string FONT_STYLE_ITALIC = "italic";
		private const string FONT_STYLE_OBLIQUE = "oblique";
		private const string FONT_WEIGHT_NORMAL = "normal";
		private const string FONT_WEIGHT_BOLD = "bold";
		private const string FONT_WEIGHT_BOLDER = "bolder";
		private const string FONT_WEIGHT_LIGHTER = "lighter";
		/// <summary>
		/// The pattern is anchored at both ends, so the whole name must match.
		/// </summary>
		private static readonly Regex _NamePattern = new( "^[\\w .]+$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline );

	}// class DataTableCellStyle

}// namespace Welletec.Calculations.Web
