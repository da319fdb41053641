using BRIVELIN.EntityFrameworkCore.Repositories;
using Microsoft.Extensions.DependencyInjection;

namespace BRIVELIN.EntityFrameworkCore.Extensions;

public static class RepositoryServiceCollectionExtensions
{
    /// <summary>
    /// Registers the repositories over the two databases, scoped.
    /// </summary>
    public static void AddEFCoreRespository(this IServiceCollection services)
    {
        services.AddScoped<IRepository, Repository>();
        services.AddScoped(typeof(IOtherRepository<,>), typeof(OtherRepository<,>));
    }
}
