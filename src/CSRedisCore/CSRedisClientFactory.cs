using CSRedis;

namespace BRIVELIN.CSRedisCore;

/// <summary>
/// Hands out the Redis clients of the tenants.
/// </summary>
public class CSRedisClientFactory
{
    private Func<Guid, string> _tenantConnectionString = null!;

    /// <summary>
    /// The default client stays the caller's (RedisHelper's); tenants' clients come from their
    /// connection strings.
    /// </summary>
    public void Initialization(CSRedisClient defaultClient, Func<Guid, string> tenantConnectionString)
    {
        _tenantConnectionString = tenantConnectionString;
    }

    /// <summary>
    /// A new client of the tenant's on each call, which the caller disposes.
    /// </summary>
    public CSRedisClient GetClient(Guid tenantId) => new(_tenantConnectionString(tenantId));
}
