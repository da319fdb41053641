/*
 * Registers Redis clients. A default client is built once from the supplied connection string, and
 * it also initializes the static RedisHelper. A singleton factory maps tenant ids to ERP
 * connection strings, and a scoped CSRedisClient is picked per request by the current customer id.
 */
using CSRedis;
using BRIVELIN.AspNetCore.Mvc.Extensions;
using BRIVELIN.Common.Base.Models;
using BRIVELIN.CSRedisCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System;

namespace BRIVELIN.Common.Web.Redis;

public static class RedisExtensions
{
    /// <summary>
    ///     Redis客户端
    /// </summary>
    /// <param name="services"></param>
    public static void AddCSRedisClient(this IServiceCollection services,
        Func<string> funGetDefaultClientConntionString)
    {
        var factory = new CSRedisClientFactory();
        var defaultClient = new CSRedisClient(funGetDefaultClientConntionString());
        RedisHelper<RedisHelper>.Initialization(defaultClient);
        factory.Initialization(defaultClient, tenantId => AppConst.ERPRedisConnectionString(tenantId));
        services.TryAddSingleton(factory);

        // The customer id must be a Guid string, because new Guid throws on anything else. TryAdd
        // leaves any earlier registration in place.
        services.TryAddScoped(serviceProvider =>
        {
            var customerId = NHttpContext.Current.CurrentCustomerId();
            return factory.GetClient(new Guid(customerId));
        });
    }
}
