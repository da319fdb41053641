using Microsoft.EntityFrameworkCore;

namespace BRIVELIN.EntityFrameworkCore.DbContexts;

/// <summary>
/// The main database of a tenant, which is read with raw SQL only.
/// </summary>
public class EfCoreDbContext : DbContext
{
    public EfCoreDbContext(DbContextOptions<EfCoreDbContext> options) : base(options)
    {
    }
}
