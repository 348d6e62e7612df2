using Welletec.Calculations.Web.Server.Repositories.Entities;
using Microsoft.EntityFrameworkCore;

namespace Welletec.Calculations.Web.Server.Repositories;

/// <summary>
/// Расширения для класса DbSet{Calculation}.
/// </summary>
static class CalculationDbSetExtensions
{
    /// <summary>
    /// Извлекает последовательность расчётов, путь которых до корневого элемента включительно содержит указанный
    /// расчёт.
    /// </summary>
    /// <param name="dbSet">Объект класса DbSet{Calculation}.</param>
    /// <param name="id">Идентификатор расчёта.</param>
    /// <param name="cancellationToken">Параметр, получающий сообщение о том, что операцию следует отменить.</param>
    /// <returns>Задача. Результат выполнения задачи содержит последовательность расчётов.</returns>
    public static async Task<List<Calculation>> GetFullPathAsync(this DbSet<Calculation> dbSet, Guid id,
        CancellationToken cancellationToken = default)
    {
        // Loads the requested calculation, one query by Id.
        var calculation = await dbSet.FirstOrDefaultAsync(item => item.Id == id, cancellationToken);
        var result = new List<Calculation>();
        // An unknown id gives an empty list, not an exception.
        if (calculation == null)
            return result;

        result.AddRange(await GetPathAsync(dbSet, calculation, cancellationToken));
        // The calculation itself goes last. For C → B → A the result is A, B, C.
        result.Add(calculation);

        return result;
    }

    /// <summary>
    /// Извлекает последовательность расчётов, включающую в себя всех предков указанного расчёта и не содержащую сам
    /// указанный расчёт.
    /// </summary>
    /// <param name="dbSet">Объект класса DbSet{Calculation}.</param>
    /// <param name="calculation">Расчёт, для которого нужно извлечь последовательность.</param>
    /// <param name="cancellationToken">Параметр, получающий сообщение о том, что операцию следует отменить.</param>
    /// <returns>Задача. Результат выполнения задачи содержит последовательность расчётов.</returns>
    public static async Task<List<Calculation>> GetPathAsync(this DbSet<Calculation> dbSet, Calculation calculation,
        CancellationToken cancellationToken = default)
    {
        var result = new List<Calculation>();

        var currentCalc = calculation;
        // Walks up one parent per database query until a root with no ParentId is reached.
        while (currentCalc.ParentId.HasValue)
        {
            currentCalc = await dbSet.FirstOrDefaultAsync(item => item.Id == currentCalc.ParentId.Value,
                cancellationToken);
            // A ParentId with no matching row ends the path at the last ancestor found.
            if (currentCalc == null)
                break;

            result.Add(currentCalc);
        }

        // Ancestors were collected nearest first. For C with parent B and grandparent A, the list
        // B, A becomes A, B, root first.
        result.Reverse();

        return result;
    }
}
