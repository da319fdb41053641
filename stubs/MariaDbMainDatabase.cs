// Stand-in: SQL Server can't be had here, so MariaDB stands in for the main database. Only
// EfCoreDbContext's options are replaced, on the same configured connection.
using BRIVELIN.AspNetCore.Mvc.Extensions;
using BRIVELIN.Common.Base.Models;
using BRIVELIN.EntityFrameworkCore.DbContexts;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Example.Stubs;

public static class MariaDbMainDatabase
{
    /// <summary>
    /// Call after AddDbContenxts().
    /// </summary>
    public static void UseMariaDbForMainDatabase(this IServiceCollection services)
    {
        services.RemoveAll<IDbContextOptionsConfiguration<EfCoreDbContext>>();
        services.AddDbContext<EfCoreDbContext>(options =>
        {
            var connection = AppConst.SQLServerConnectionString(new Guid(NHttpContext.Current.CurrentCustomerId()));
            options.UseMySql(connection, ServerVersion.AutoDetect(connection));
        });
    }
}
