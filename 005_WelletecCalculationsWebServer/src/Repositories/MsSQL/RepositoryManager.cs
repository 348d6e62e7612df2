/*
 * Supplies the MS SQL Server parts the base repository manager needs. These are the trigger that
 * deletes a calculation with its whole subtree, the context factory method, and the step from
 * version 4.0. The INSTEAD OF trigger collects the deleted rows and all their descendants with a
 * recursive CTE and deletes them in one statement. SQL Server does not re-fire an INSTEAD OF
 * trigger for that statement, and the CTE is bound by SQL Server's default limit of 100 recursion
 * levels.
 */
using Welletec.Data;

namespace Welletec.Calculations.Web.Server.Repositories.MsSQL;

internal class RepositoryManager(RepositoryLocation location) : Repositories.RepositoryManager(location)
{
	// The DELETE_Calculation trigger named in CalculationConfiguration: deletes the calculation with its whole subtree.
	protected override string CreateTriggerCommand => """
		CREATE TRIGGER DELETE_Calculation ON Calculations INSTEAD OF DELETE AS
		BEGIN
			SET NOCOUNT ON;
			WITH Tree AS (
				SELECT Id FROM deleted
				UNION ALL
				SELECT c.Id FROM Calculations c INNER JOIN Tree t ON c.ParentId = t.Id)
			DELETE FROM Calculations WHERE Id IN (SELECT Id FROM Tree);
		END
		""";

	public override Repositories.Repository CreateRepository() => new Repository(Location.Parameters);

	/// <summary>
	/// The base UpdateAsync calls this only when the stored version is below Versions.Current.
	/// </summary>
	protected override Task UpdateFromVersion40Async(CancellationToken cancellationToken) =>
		new Migrations.Version40To24101Updater(Location.Parameters).UpdateAsync(cancellationToken);
}
