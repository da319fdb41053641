/*
 * Registers a SQL Server and a MySQL EF Core context whose connection strings come from the
 * current customer id whenever options are built, then adds repository services.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using BRIVELIN.Common.Base.Models;
using BRIVELIN.EntityFrameworkCore.DbContexts;
using BRIVELIN.EntityFrameworkCore.Extensions;
using System;
using Pomelo.EntityFrameworkCore.MySql.Infrastructure;
using BRIVELIN.AspNetCore.Mvc.Extensions;

namespace BRIVELIN.Common.Web.Extensions
{
    public static class DbExtensions
    {
        public static void AddDbContenxts(this IServiceCollection services)
        {
            services.AddDbContext<EfCoreDbContext>(options =>
            {
                // The customer id must parse as a Guid, or new Guid throws a FormatException.
                var sqlConnection = AppConst.SQLServerConnectionString(new Guid(NHttpContext.Current.CurrentCustomerId()));
                options.UseSqlServer(sqlConnection, o => {
                    o.UseCompatibilityLevel(120);
                });
            });

            services.AddDbContext<EfCoreOtherDbContext>(options =>
            {
                string sqlConnection = AppConst.ERPMySQLConnectionString(new Guid(NHttpContext.Current.CurrentCustomerId()));
                // AutoDetect connects to the server to read its version whenever these options are
                // built.
                options.UseMySql(sqlConnection, ServerVersion.AutoDetect(sqlConnection));
            });

            services.AddEFCoreRespository();
        }
    }
}
