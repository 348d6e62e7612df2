using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web.DataModels;

///<summary>
///Определяет расположение, хранение и применение многочленов в калькуляторе.
///</summary>
public record PolynomConfigDto
{
    ///<summary>
    ///Определяет способ хранения многочлена.
    ///</summary>
    ///<remarks>
    ///Возможные значения:<br/>
    ///- "none" — Многочлен рассчитывается при каждом обращении к нему, но не сохраняется, что обеспечивает его актуальность.<br/>
    ///- "value" — Многочлен хранится в памяти, что увеличивает объём потребляемой памяти, но повышает производительность за счёт повторного использования данных.<br/>
    ///- Любое другое или некорректное значение обрабатывается приложением Расчёты (Proсalc) как <c>"none"</c>.
    ///</remarks>
    [JsonPropertyName("storage")]
    public string Storage { get; set; } = string.Empty;

    ///<summary>
    ///Определяют местоположение и применение многочлена в калькуляторе.
    ///</summary>
    ///<remarks>
    ///Сериализация в формат XML с целью эффективной сериализации и десереализации осуществляется без сохранения иерархии свойств, что обусловлено исключительно особенностями работы десериализатора.
    ///<br/>Ожидаемый формата:
    ///<code language="xml">
    /// &lt;locations&gt;
    ///   &lt;materialsAndSortaments&gt;
    ///     &lt;location producer="1EB9C616-BC33-4B47-A045-A171F86CDD07" ver="2" cls="ReferenceData" id="95b310ff-c459-42d0-9c3c-eb92de0a97e0" /&gt;
    ///   &lt;/materialsAndSortaments&gt;
    /// &lt;/locations&gt;
    ///</code>
    ///</remarks>
    [JsonPropertyName("locations")]
    public PolynomLocationsConfigDto Locations { get; set; } = new();
}
