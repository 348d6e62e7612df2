namespace Welletec.Calculations.Web.Server.Features.Directory;

/// <summary>
/// Общая группа операций.
/// </summary>
internal class CommonOperationsGroup : IOperationGroup
{
    /// <inheritdoc/>
    public Guid Id => Guid.Empty;

    /// <inheritdoc/>
    public string Name => string.Empty;
}
