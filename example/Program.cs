/*
 * Starts the example host: Autofac becomes the container, services are found by scanning, and
 * Redis, the tenant database contexts and bearer-token sign-in are added. AppConst.Configuration
 * and IocManager.Container are filled here because library code reads them statically.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using BRIVELIN.Common.Base.Models;
using BRIVELIN.Common.Web.Extensions;
using BRIVELIN.Common.Web.Redis;
using BRIVELIN.Core.Dependency;
using Example.Stubs;
using Microsoft.AspNetCore.Authentication.BearerToken;

var builder = WebApplication.CreateBuilder(args);
AppConst.Configuration = builder.Configuration;
builder.Host.UseServiceProviderFactory(new AutofacServiceProviderFactory());
// Registers only the types that implement IDependency, each as all of its interfaces; for example,
// ERPOperateLogManager resolves as IERPOperateLogManager.
builder.Host.ConfigureContainer<ContainerBuilder>(container => container
    .RegisterAssemblyTypes(typeof(IDependency).Assembly, typeof(Program).Assembly)
    .Where(type => typeof(IDependency).IsAssignableFrom(type))
    .AsImplementedInterfaces());
builder.Services.AddHttpContextAccessor();
builder.Services.AddCSRedisClient(() => builder.Configuration.GetConnectionString("Redis")!);
builder.Services.AddDbContenxts();
// Must follow AddDbContenxts, because it removes that call's options setup for EfCoreDbContext
// before adding its own.
builder.Services.UseMariaDbForMainDatabase();
builder.Services.AddControllers();
builder.Services.AddAuthentication(BearerTokenDefaults.AuthenticationScheme).AddBearerToken();
builder.Services.AddAuthorization();

var app = builder.Build();
// Set after Build; TenantLifetimeScopeBuilder begins its scopes on this root.
IocManager.Container = app.Services.GetAutofacRoot();
// Both filters rewind the request body, so it is buffered before MVC reads it.
app.Use((context, next) =>
{
    context.Request.EnableBuffering();
    return next(context);
});
// Authentication must run before authorization so that [Authorize] sees the bearer user.
app.UseAuthentication();
app.UseAuthorization();
app.MapSignIn();
app.MapControllers();
app.Run();
