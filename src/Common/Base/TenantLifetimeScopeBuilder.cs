using Autofac;
using BRIVELIN.Core.Dependency;
using BRIVELIN.CSRedisCore;
using CSRedis;

namespace BRIVELIN.Common.Base;

/// <summary>
/// Runs work in a scope of one tenant's services.
/// </summary>
public static class TenantLifetimeScopeBuilder
{
    /// <summary>
    /// Begins a scope on the root container in which CSRedisClient is the org's client, runs the
    /// action in it and ends it.
    /// </summary>
    public static void Build(Guid orgId, Action<ILifetimeScope, Guid> action)
    {
        using var scope = IocManager.Container.BeginLifetimeScope(builder =>
            builder.Register(c => c.Resolve<CSRedisClientFactory>().GetClient(orgId)).InstancePerLifetimeScope());
        action(scope, orgId);
    }
}
