using BRIVELIN.Common.Base.Models.Entitys.OperateLog;
using BRIVELIN.Common.Web.Models.Entitys;
using Microsoft.EntityFrameworkCore;

namespace BRIVELIN.EntityFrameworkCore.DbContexts;

/// <summary>
/// The ERP database of a tenant, which maps the entities.
/// </summary>
public class EfCoreOtherDbContext : DbContext
{
    public EfCoreOtherDbContext(DbContextOptions<EfCoreOtherDbContext> options) : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<AuthBizLog>();
        modelBuilder.Entity<ERPOperateLog>();
    }
}
