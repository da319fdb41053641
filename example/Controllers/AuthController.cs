/*
 * Exposes the auth-request library over HTTP. Create starts a request and returns the key that
 * KeyToId, Check and the BL-AUTH-CODE header take. Audit lets a user of the same store authorize
 * or refuse the request by id, and the creator polls Check until the request is decided. The user
 * comes from the token's claims and the IP from GetClientIp, so a forwarded header wins over the
 * connection address.
 */
using System.Text.Json;
using BRIVELIN.AspNetCore.Mvc.Extensions;
using BRIVELIN.Common.Base.Models.Entitys.OperateLog;
using BRIVELIN.Common.Web.Filters;
using BRIVELIN.Common.Web.Models;
using BRIVELIN.Common.Web.Models.Entitys;
using BRIVELIN.Common.Web.Services.Interface;
using BRIVELIN.Core.Domain;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Example.Controllers;

/// <summary>
/// Each action calls the library for the signed-in user and returns what it returns.
/// </summary>
[ApiController]
[Authorize]
[Route("[action]")]
public class AuthController : ControllerBase
{
    /// <summary>
    /// Every action except SaleReturn delegates to this manager.
    /// </summary>
    private readonly IAuthBizManager _authBizManager;

    public AuthController(IAuthBizManager authBizManager)
    {
        _authBizManager = authBizManager;
    }

    [HttpPost]
    public string Create(long storeId, EnumAuthModule module, EnumAuthBizType bizType, string content, string? bizNo) =>
        _authBizManager.CreateAuthRequest(storeId, HttpContext.CurrentUser(), HttpContext.GetClientIp(), module, bizType, content, bizNo);

    /// <summary>
    /// A missing reason is passed on as an empty string, so the library never receives null here.
    /// </summary>
    [HttpPost]
    public CallResult Audit(long id, EnumAuthBizStatus status, string? reason) =>
        _authBizManager.AuditAuthRequest(HttpContext.CurrentUser(), id, status, reason ?? "", HttpContext.GetClientIp());

    [HttpGet]
    public CallResult<AuthBizLog> Get(long id) => _authBizManager.GetAuthRequest(id);

    [HttpGet]
    public CallResult<long> Check(string? key) =>
        _authBizManager.CheckAuthRequest(HttpContext.CurrentUser(), key ?? "", HttpContext.GetClientIp());

    /// <summary>
    /// For an unknown key the null result is answered with 204 No Content by ASP.NET Core's default
    /// formatters, as the tests expect.
    /// </summary>
    [HttpGet]
    public long? KeyToId(string? key) => _authBizManager.ConvertAuthCodeToId(key ?? "");

    /// <summary>
    /// The tests show false for an id that has no row.
    /// </summary>
    [HttpPost]
    public bool BizNo(long id, string bizNo) => _authBizManager.UpdateBizNo(id, bizNo);

    /// <summary>
    /// A sale return: logged, and above an amount of 100 it needs an authorized BL-AUTH-CODE.
    /// </summary>
    [HttpPost]
    [OperateLog(BizType = EnumOperateLogSourceBizType.SaleOrderGoodsReturn, ModuleType = EnumOperateLogModuleType.书店POS)]
    [AuthCheck(ContinueFunc = "(body => body.amount > 100)")]
    public CallResult SaleReturn(JsonElement body) => CallResult.Ok();
}
