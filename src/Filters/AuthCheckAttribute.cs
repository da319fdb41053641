/*
 * Lets a request reach the decorated action only when it carries an authorization code that has
 * been granted to the calling user. For a POST with a JSON body, an optional script predicate can
 * waive the check. Otherwise the BL-AUTH-CODE header is validated by IAuthBizManager against the
 * current user and client IP, and a per-code Redis counter lets a granted code pass once. A
 * failure is reported by assigning context.Result before the base implementation runs, and the
 * base implementation skips the action when a result is already set.
 */
using BRIVELIN.AspNetCore.Mvc.Extensions;
using BRIVELIN.AspNetCore.Mvc.Models;
using BRIVELIN.Common.Base;
using BRIVELIN.Common.Web.Models.Entitys;
using BRIVELIN.Common.Web.Services.Interface;
using BRIVELIN.Core.Dependency;
using BRIVELIN.Core.Domain;
using Autofac;
using CSRedis;
using Jint;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace BRIVELIN.Common.Web.Filters;

/// <summary>
/// 授权检查
/// </summary>
public class AuthCheckAttribute : ActionFilterAttribute
{
    /// <summary>
    /// 当满足这个条件则继续检查授权，否则授权检查过
    /// </summary>
    public string? ContinueFunc { get; set; }
    
    public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        var request = context.HttpContext.Request;

        // The predicate is tried only when ContinueFunc is set and the verb is POST; every other
        // verb goes straight to the code check.
        if (!string.IsNullOrWhiteSpace(ContinueFunc) && request.Method.ToUpper().Equals("POST"))
        {
            var streamReader = new StreamReader(request.Body);
            // Seeking needs a seekable body stream; rewinding again afterwards leaves the whole
            // body readable for model binding.
            request.Body.Position = 0;
            var body = await streamReader.ReadToEndAsync();
            request.Body.Position = 0;
            if (body.StartsWith("[") || body.StartsWith("{"))
            {
                try
                {
                    var engine = new Engine().SetValue("requestBody", body);
                    // ContinueFunc must evaluate to something callable. For example, "(b =>
                    // b.amount > 100)" with the body {"amount":50} yields false, so the action
                    // runs without any code. A non-boolean result makes AsBoolean throw, which
                    // ends in the catch below.
                    var js = $"{ContinueFunc}(JSON.parse(requestBody))";
                    if (!engine.Evaluate(js).AsBoolean())
                    {
                        await base.OnActionExecutionAsync(context, next);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    context.Result = new JsonResult(CallResult.Fail($"执行ContinueFunc表达式出错:{ex.Message}"));
                    return;
                }
            }
        }
           
        var ip = context.HttpContext.GetClientIp();
        // Header names are compared in upper case. When the header is absent, this gives an empty
        // value that fails the check below.
        var authCodeHeader = context.HttpContext.Request.Headers.FirstOrDefault(x => x.Key.ToUpper().Equals("BL-AUTH-CODE"))
            .Value;

        if (string.IsNullOrEmpty(authCodeHeader))
        {
            context.Result = new JsonResult(CallResult.Fail("授权信息不存在"));
            return;
        }

        var currentUser = context.HttpContext.CurrentUser();
        using var scope = IocManager.Container.BeginLifetimeScope();
        var checkResult = scope.Resolve<IAuthBizManager>().CheckAuthRequest(currentUser, authCodeHeader!, ip);
        if (!checkResult.Success)
        {
            context.Result = new JsonResult(checkResult);
            return;
        }

        var checkQtyKey = $"auth_code_check_qty:{authCodeHeader}";
        TenantLifetimeScopeBuilder.Build(currentUser.OrgId, (tenantScope, orgId) =>
        {
            var redisClient = tenantScope.Resolve<CSRedisClient>();
            // IncrBy returns 1 on the first check of a code, so that request passes; any later
            // request with the same code gets 2 or more and is refused. The 30-minute expiry is
            // set only on that first pass.
            if (redisClient.IncrBy(checkQtyKey) > 1)
            {
                context.Result = new JsonResult(CallResult.Fail("授权请求已被使用"));
                return;
            }

            redisClient.Expire(checkQtyKey, TimeSpan.FromMinutes(30));
        });

        await base.OnActionExecutionAsync(context, next);
    }
}
