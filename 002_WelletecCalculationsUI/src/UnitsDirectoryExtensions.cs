using Welletec.Calculations.Web;
using Welletec.Measurements;

namespace Welletec.Calculations.UI
{
    /// <summary>
    /// Provides extension methods for the Units directory.
    /// </summary>
    public static class UnitsDirectoryExtensions
    {
        /// <summary>
        /// Finds the designation of the unit by id in the specified measurements units directory.
        /// </summary>
        /// <param name="unitsDirectory">The instance of a units directory.</param>
        /// <param name="id">The unique identifier of a measurements unit.</param>
        /// <returns>The designation of the unit, if found; otherwise, an empty string.</returns>
        public static string FindUnitDesignation(this UnitsDirectory unitsDirectory, string id)
        {
            // Null or empty ids give an empty string, so callers can show the result without a
            // null check.
            if (string.IsNullOrEmpty(id))
                return string.Empty;

            // An empty directory is answered directly without calling FindUnit.
            if (unitsDirectory.Natures.Count == 0)
                return string.Empty;

            var unit = unitsDirectory.FindUnit(id);

            return unit?.Designation ?? string.Empty;
        }
    }
}
