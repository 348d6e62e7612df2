/*
 * Supplies the PostgreSQL parts the base repository manager needs: a row trigger that removes a
 * calculation's subtree, the Npgsql context, and the step from version 4.0. The BEFORE DELETE
 * trigger deletes the row's children first, which fires it again for each child, so the deepest
 * rows go first. RETURN OLD lets the original delete of the parent proceed.
 */
using Welletec.Data;

namespace Welletec.Calculations.Web.Server.Repositories.PostgreSQL;

internal class RepositoryManager(RepositoryLocation location) : Repositories.RepositoryManager(location)
{
	// Deleting a calculation first deletes its children (the row trigger fires again for each of them).
	protected override string CreateTriggerCommand => """
		CREATE FUNCTION delete_calculation() RETURNS trigger AS $$
		BEGIN
			DELETE FROM calculations WHERE parentid = OLD.id;
			RETURN OLD;
		END;
		$$ LANGUAGE plpgsql;
		CREATE TRIGGER delete_calculation BEFORE DELETE ON calculations FOR EACH ROW EXECUTE FUNCTION delete_calculation();
		""";

	public override Repositories.Repository CreateRepository() => new Repository(Location.Parameters);

	/// <summary>
	/// Reached from the base UpdateAsync only when the stored version is below Versions.Current.
	/// </summary>
	protected override Task UpdateFromVersion40Async(CancellationToken cancellationToken) =>
		new Migrations.Version40To24101Updater(Location.Parameters).UpdateAsync(cancellationToken);
}
