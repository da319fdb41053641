namespace BRIVELIN.EntityFrameworkCore.Repositories;

/// <summary>
/// Raw SQL over the main database; parameters come from the param object's properties.
/// </summary>
public interface IRepository
{
    T ExecuteSqlScalar<T>(string sql, object? param = null);

    /// <summary>
    /// The rows as the anonymous type of <paramref name="shape"/>, whose properties name the columns.
    /// </summary>
    IEnumerable<T> SqlQueryAnonymousType<T>(string sql, T shape, object? param);
}
