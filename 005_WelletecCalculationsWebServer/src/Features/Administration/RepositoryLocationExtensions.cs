using Welletec.Data;

namespace Welletec.Calculations.Web.Server.Features.Administration;

static class RepositoryLocationExtensions
{
  /// <summary>
  /// Two locations match when the provider agrees and the parsed data source and initial catalog
  /// agree, ignoring case; other connection settings such as credentials are not compared.
  /// </summary>
  public static bool IsSameDatabase(this RepositoryLocation current, RepositoryLocation other)
    {
        if (current == other)
            return true;

        if (!current.Provider.Equals(other.Provider, StringComparison.OrdinalIgnoreCase))
            return false;

        // Parsing happens only after the cheap equality and provider checks fail to decide.
        var builder1 = DbConnectionStringBuilder.Parse(current);
        var builder2 = DbConnectionStringBuilder.Parse(other);

        if (!builder1.DataSource.Equals(builder2.DataSource, StringComparison.OrdinalIgnoreCase))
            return false;

        if (!builder1.InitialCatalog.Equals(builder2.InitialCatalog, StringComparison.OrdinalIgnoreCase))
            return false;

        return true;
    }
}
