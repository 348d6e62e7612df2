using System.Net.Http;

namespace Welletec.Calculations.Web.Client;

/// <summary>
/// Клиент для работы со справочниками.
/// </summary>
public class DirectoryClient
{
    /// <summary>
    /// All four sub-clients share one HttpClient, so its BaseAddress and default headers apply to
    /// every directory call.
    /// </summary>
    public DirectoryClient(HttpClient httpClient)
    {
        Calculations = new CalculationsClient(httpClient);
        Parameters = new ParametersClient(httpClient);
        Requirements = new RequirementsClient(httpClient);
        Tables = new TablesClient(httpClient);
    }

    /// <summary>
    /// Клиент для работы со справочниками - расчетами.
    /// </summary>
    public CalculationsClient Calculations { get; }

    /// <summary>
    /// Клиент для работы со справочниками - параметрами.
    /// </summary>
    public ParametersClient Parameters { get; }

    /// <summary>
    /// Клиент для работы со справочниками - требованиями.
    /// </summary>
    public RequirementsClient Requirements { get; }

    /// <summary>
    /// Клиент для работы со справочниками - таблицами.
    /// </summary>
    public TablesClient Tables { get; }
}
