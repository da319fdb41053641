using Microsoft.Extensions.Configuration;

namespace BRIVELIN.Common.Base.Models;

/// <summary>
/// A tenant's connection strings and keys, from the app's configuration. A {0} in a configured
/// connection string stands for the tenant id.
/// </summary>
public static class AppConst
{
    /// <summary>
    /// The app's configuration, which the host sets at start.
    /// </summary>
    public static IConfiguration Configuration { get; set; } = null!;

    public static string SQLServerConnectionString(Guid tenantId) => TenantConnectionString("SQLServer", tenantId);

    public static string ERPMySQLConnectionString(Guid tenantId) => TenantConnectionString("ERPMySQL", tenantId);

    public static string ERPRedisConnectionString(Guid tenantId) => TenantConnectionString("ERPRedis", tenantId);

    /// <summary>
    /// The Redis key that holds the org's mini-program app id.
    /// </summary>
    public static string ERPXCXAppId(Guid orgId) => $"erp_xcx_appid:{orgId}";

    private static string TenantConnectionString(string name, Guid tenantId) =>
        string.Format(Configuration.GetConnectionString(name)!, tenantId);
}
