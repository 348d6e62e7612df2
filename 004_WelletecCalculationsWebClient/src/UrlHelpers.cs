using System.Text;

namespace Welletec.Calculations.Web.Client;

/// <summary>
/// Вспомогательные методы для обработки Url адресов.
/// </summary>
internal static class UrlHelpers
{
    /// <summary>
    /// Объединяет две части url адреса.
    /// </summary>
    /// <param name="first">Первая часть.</param>
    /// <param name="second">Вторая часть.</param>
    /// <returns>Объединенный url адрес.</returns>
    public static string Concat(string first, string second)
    {
        var builder = new StringBuilder();
        // Exactly one slash joins the parts, e.g. "api/" + "/get" gives "api/get". Empty parts
        // still leave that slash, e.g. "" + "x" gives "/x".
        builder.Append(first.TrimEnd('/')).Append("/").Append(second.TrimStart('/'));
        return builder.ToString();
    }
}
