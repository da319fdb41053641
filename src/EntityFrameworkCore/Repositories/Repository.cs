/*
 * Runs raw SQL through Dapper on the connection that EfCoreDbContext holds. Parameters come from
 * the properties of the param object.
 */
using BRIVELIN.EntityFrameworkCore.DbContexts;
using Dapper;
using Microsoft.EntityFrameworkCore;

namespace BRIVELIN.EntityFrameworkCore.Repositories;

public class Repository : IRepository
{
    private readonly EfCoreDbContext _context;

    public Repository(EfCoreDbContext context)
    {
        _context = context;
    }

    public T ExecuteSqlScalar<T>(string sql, object? param = null) =>
        _context.Database.GetDbConnection().ExecuteScalar<T>(sql, param)!;

    /// <summary>
    /// The shape argument supplies only T's anonymous type; Dapper maps the columns to its
    /// constructor by name.
    /// </summary>
    public IEnumerable<T> SqlQueryAnonymousType<T>(string sql, T shape, object? param) =>
        _context.Database.GetDbConnection().Query<T>(sql, param);
}
