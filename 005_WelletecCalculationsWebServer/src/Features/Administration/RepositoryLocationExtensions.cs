/*
 * Decides whether two repository locations refer to the same database. Equal locations match at
 * once; otherwise the provider, data source and initial catalog must all match, ignoring case.
 */
using Welletec.Data;

namespace Welletec.Calculations.Web.Server.Features.Administration;

static class RepositoryLocationExtensions
{
  public static bool IsSameDatabase(this RepositoryLocation current, RepositoryLocation other)
    {
        if (current == other)
            return true;

        if (!current.Provider.Equals(other.Provider, StringComparison.OrdinalIgnoreCase))
            return false;

        // Only the parsed data source and catalog are compared, so locations that differ in any
        // other connection settings still count as the same database.
        var currentBuilder = DbConnectionStringBuilder.Parse(current);
        var otherBuilder = DbConnectionStringBuilder.Parse(other);

        if (!currentBuilder.DataSource.Equals(otherBuilder.DataSource, StringComparison.OrdinalIgnoreCase))
            return false;

        if (!currentBuilder.InitialCatalog.Equals(otherBuilder.InitialCatalog, StringComparison.OrdinalIgnoreCase))
            return false;

        return true;
    }
}
