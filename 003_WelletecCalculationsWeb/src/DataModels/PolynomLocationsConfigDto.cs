using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web.DataModels;

/// <summary>
/// Определяет набор местоположений, относящихся к одному многочлену, в котором указывает на конкретное местоположение для каждого назначения в XML формате.
/// </summary>
/// <remarks>
/// Сериализация в формат XML с целью эффективной сериализации и десереализации осуществляется без сохранения иерархии свойств, что обусловлено исключительно особенностями работы десериализатора.
/// <br/>Ожидаемый формата:
/// <code language="xml">
/// &lt;locations&gt;
///   &lt;materialsAndSortaments&gt;
///     &lt;location producer="1EB9C616-BC33-4B47-A045-A171F86CDD07" ver="2" cls="ReferenceData" id="95b310ff-c459-42d0-9c3c-eb92de0a97e0" /&gt;
///   &lt;/materialsAndSortaments&gt;
/// &lt;/locations&gt;
///</code>
///</remarks>
public record PolynomLocationsConfigDto
{
    /// <summary>
    /// Хранит местоположение в формате XML, используемой для применения многочлена в раскрывающемся списке материалов и сортаментов.
    /// </summary>
    ///<remarks>
    /// <para>
    /// Свойство содержит элемент location в XML-структуре, определяющий, в каком случае вызывается соответствующий многочлен.
    /// </para>
    ///
    /// <para>
    /// Значения которые ожидаются:
    /// <list type="bullet">
    ///   <item>Producer: уникальный идентификатор производителя</item>
    ///   <item>ClassId: идентификатор производителя как уникальный ключ класса</item>
    ///   <item>Id: уникальный идентификатор локации, указывающий, какой многочлен необходимо получить</item>
    ///   <item>Version: определяет версию локации, указывающей, какой многочлен необходимо получить</item>
    /// </list>
    /// </para>
    /// </remarks>
    [JsonPropertyName("materialsAndSortaments")]
    public string MaterialsAndSortaments { get; set; } =
        "<location producer=\"1EB9C616-BC33-4B47-A045-A171F86CDD07\" ver=\"2\" cls=\"ReferenceData\" id=\"95b310ff-c459-42d0-9c3c-eb92de0a97e0\"></location>";
}
