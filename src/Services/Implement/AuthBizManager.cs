/*
 * Runs an approval workflow for protected operations, with the durable record in erp_auth_biz_log
 * and the live state in Redis. CreateAuthRequest records a request, grants it at once when the
 * requester holds the needed menu permission, otherwise notifies eligible approvers, and returns a
 * random code. AuditAuthRequest lets a permitted user of the same store set the status.
 * CheckAuthRequest then resolves the code into a result. Two 30-minute Redis entries link these
 * steps: auth_code:{code} holds the record and auth_code:{id} holds the code.
 */
using CSRedis;
using BRIVELIN.Common.Base.Models;
using BRIVELIN.Common.Base.Services.Interface;
using BRIVELIN.Common.Web.Models;
using BRIVELIN.Common.Web.Models.Entitys;
using BRIVELIN.Common.Web.Services.Interface;
using BRIVELIN.Core.Dependency;
using BRIVELIN.Core.Domain;
using BRIVELIN.Core.Extensions;
using BRIVELIN.EntityFrameworkCore.Repositories;
using BRIVELIN.AspNetCore.Mvc.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace BRIVELIN.Common.Web.Services.Implement;

public class AuthBizManager : IAuthBizManager, IDependency
{
    private readonly IRepository _repository;
    private readonly IOtherRepository<AuthBizLog, long> _authBizLogOtherRepository;
    private readonly IWXMPManager _wxMpManager;
    private readonly CSRedisClient _redisClient;
    private readonly ILogger<AuthBizManager> _logger;

    public AuthBizManager(IRepository repository,
        IOtherRepository<AuthBizLog, long> authBizLogOtherRepository,
        IWXMPManager wxMpManager,
        CSRedisClient redisClient,
        ILogger<AuthBizManager> logger)
    {
        _repository = repository;
        _authBizLogOtherRepository = authBizLogOtherRepository;
        _wxMpManager = wxMpManager;
        _redisClient = redisClient;
        _logger = logger;
    }

    /// <summary>
    /// Both kinds of entry share this prefix. For example, auth_code:42 holds the code for record
    /// 42, and auth_code:{that code} holds the record.
    /// </summary>
    string GetAuthCodeRedisKey(string key)
    {
        return $"auth_code:{key}";
    }

    /// <summary>
    /// Returns (user id, mp_open_id) pairs for users of the store whose roles link to a menu with
    /// model equal to the module's integer and serial_no equal to the biz type's name. A user with
    /// several such roles appears once per role.
    /// </summary>
    List<Tuple<long, string>> GetCanAuditRoleUserInfoList(long storeId, EnumAuthModule authModule, EnumAuthBizType bizType)
    {
        var sql = @"
SELECT usr.id,usr.mp_open_id FROM tb_sys_role_menu_rel menu_rel
JOIN tb_sys_model_menu menu ON menu.id=menu_rel.menu_id
JOIN tb_sys_user_role role_rel ON menu_rel.role_id=role_rel.role_id
JOIN tb_sys_user usr ON usr.id=role_rel.sysuser_id
WHERE usr.store_id=@storeId AND menu.model=@authModule AND menu.serial_no=@action;";
        return _repository.SqlQueryAnonymousType(sql, new
        {
            id = 0L,
            mp_open_id = ""
        }, new
        {
            storeId,
            authModule = authModule.ToInt(),
            action = bizType.ToString()
        })
            .Select(x => new Tuple<long, string>(x.id, x.mp_open_id))
            .ToList();
    }

    public string CreateAuthRequest(long storeId, CurrentLoginUserModel currentUser, string ip,
        EnumAuthModule authModule, EnumAuthBizType bizType,
        string reqContent, string? reqBizNo = null)
    {
        var now = DateTime.Now;

        //默认未授权
        var authBizLog = new AuthBizLog
        {
            store_id = storeId,
            store_name = _repository.ExecuteSqlScalar<string>($"SELECT name FROM tb_sto_store WHERE id = {storeId}"),
            module = authModule,
            biz_type = bizType,
            create_ip = ip,
            create_user_id = currentUser.UserId,
            create_user_name = currentUser.UserName,
            biz_content = reqContent,
            biz_no = reqBizNo,
            create_time = now,
            update_time = now,
            auth_status = EnumAuthBizStatus.待授权
        };

        //1.得到授权相关角色用户
        var canAuditRoleUserInfoList = GetCanAuditRoleUserInfoList(storeId, authModule, bizType);
        //如果当前人员有权限 -》直接授权
        if (canAuditRoleUserInfoList.Any(x => x.Item1 == currentUser.UserId))
        {
            // The requester already has the permission, so the record is stored as granted with
            // the requester as the approver.
            authBizLog.auth_status = EnumAuthBizStatus.已授权;
            authBizLog.auth_user_id = currentUser.UserId;
            authBizLog.auth_user_name = currentUser.UserName;
            authBizLog.auth_time = now;
            authBizLog.auth_ip = ip;
        }

        _authBizLogOtherRepository.Insert(authBizLog, true);
        //2.如果该请求需要被授权  -》推送微信消息-》已授权者授权
        if (authBizLog.auth_status == EnumAuthBizStatus.待授权)
        {
            _logger.LogInformation($"canAuditRoleUserInfoList:{JsonConvert.SerializeObject(canAuditRoleUserInfoList)}");
            // Blank open ids are dropped and duplicates are removed, so each approver gets one
            // message. If no approver has an open id, the request stays pending and nobody is
            // notified.
            var openIdList = canAuditRoleUserInfoList.Where(x => !string.IsNullOrWhiteSpace(x.Item2)).Select(x => x.Item2).Distinct().ToList();
            openIdList.ForEach(openId =>
            {
                _wxMpManager.PushBizChangeTemplateMsg(
                    currentUser.OrgId, "请求授权",
                    openId,
                    "请求授权",
                    $"{authBizLog.store_name}{currentUser.UserName} 请求您对 {authBizLog.biz_type.ToDescription()} 进行授权",
                    null,
                    _redisClient.Get(AppConst.ERPXCXAppId(currentUser.OrgId)),
                    $"pages/auth/index?id={authBizLog.id}");
            });
        }

        // The "N" format gives 32 hex digits with no hyphens. A code is issued for both granted
        // and pending requests, so the caller always has one to present.
        var key = Guid.NewGuid().ToString("N");
        _redisClient.Set(GetAuthCodeRedisKey(key), authBizLog, TimeSpan.FromMinutes(30));
        _redisClient.Set(GetAuthCodeRedisKey(authBizLog.id.ToString()), key, TimeSpan.FromMinutes(30));
        return key;
    }

    public CallResult AuditAuthRequest(CurrentLoginUserModel currentLoginUser, long authLogId, EnumAuthBizStatus authStatus, string reason, string ip)
    {
        // Succeeds only when both Redis entries are still present, and it fills request.key, which
        // is used below to rewrite the cached record.
        var getAuthRequestResult = GetAuthRequest(authLogId);
        if (!getAuthRequestResult.Success)
        {
            return CallResult.Fail(getAuthRequestResult.Message, getAuthRequestResult.Code);
        }

        var request = getAuthRequestResult.Data;
        if (request.auth_status != EnumAuthBizStatus.待授权)
        {
            return CallResult.Fail("授权请求已处理");
        }

        //检查授权权限
        var currentUserStoreId = _repository.ExecuteSqlScalar<long>($"SELECT store_id FROM tb_sys_user WHERE id = {currentLoginUser.UserId}");
        if (request.store_id != currentUserStoreId)
        {
            return CallResult.Fail("非当前门店账号不可授权");
        }

        // Uses the same permission join as the approver list, restricted to this one user; a count
        // of zero refuses the audit.
        if (_repository.ExecuteSqlScalar<int>(@"SELECT COUNT(1) FROM tb_sys_role_menu_rel menu_rel
JOIN tb_sys_model_menu menu ON menu.id=menu_rel.menu_id
JOIN tb_sys_user_role role_rel ON menu_rel.role_id=role_rel.role_id
JOIN tb_sys_user usr ON usr.id=role_rel.sysuser_id
WHERE usr.id=@userId AND menu.model=@authModule AND menu.serial_no=@action",
                new
                {
                    userId = currentLoginUser.UserId,
                    authModule = request.module.ToInt(),
                    action = request.biz_type.ToString()
                }) == 0)
        {
            return CallResult.Fail("当前账号无授权权限");
        }

        // The record is reloaded from the database so that the update applies to the stored row
        // rather than the cached copy.
        var authBizLog = _authBizLogOtherRepository.Get(request.id);
        if (authBizLog == null)
        {
            return CallResult.Fail("授权请求不存在");
        }

        authBizLog.auth_status = authStatus;
        authBizLog.auth_user_id = currentLoginUser.UserId;
        authBizLog.auth_user_name = currentLoginUser.UserName;
        authBizLog.auth_time = DateTime.Now;
        authBizLog.reason = reason;
        authBizLog.auth_ip = ip;
        _authBizLogOtherRepository.Update(authBizLog, true);

        // Rewrites the code entry with the new status and a fresh 30-minute expiry; this is the
        // entry that CheckAuthRequest reads. The id-to-code entry keeps its original expiry.
        _redisClient.Set(GetAuthCodeRedisKey(request.key), authBizLog, TimeSpan.FromMinutes(30));
        return CallResult.Ok();
    }

    public CallResult<AuthBizLog> GetAuthRequest(long authLogId)
    {
        // The lookup goes from id to code and then from code to record; if either entry has
        // expired, the request is reported as missing.
        var key = _redisClient.Get(GetAuthCodeRedisKey(authLogId.ToString()));
        if (string.IsNullOrWhiteSpace(key))
        {
            return CallResult.Fail<AuthBizLog>("授权请求已过期或不存在");
        }

        var authBizLog = _redisClient.Get<AuthBizLog>(GetAuthCodeRedisKey(key));
        if (authBizLog == null)
        {
            return CallResult.Fail<AuthBizLog>("授权请求已过期或不存在");
        }

        authBizLog.key = key;
        return CallResult.Ok(authBizLog);
    }

    public long? ConvertAuthCodeToId(string key)
    {
        // An empty code, or a code whose entry has expired, gives null.
        if (string.IsNullOrEmpty(key))
        {
            return null;
        }

        var authBizLog = _redisClient.Get<AuthBizLog>(GetAuthCodeRedisKey(key));
        return authBizLog == null ? null : authBizLog.id;
    }

    public CallResult<long> CheckAuthRequest(CurrentLoginUserModel currentLoginUser, string key,
        string ip)
    {
        if (string.IsNullOrWhiteSpace(key))
        {
            return CallResult.Fail<long>("授权代码为空");
        }

        var authBizLog = _redisClient.Get<AuthBizLog>(GetAuthCodeRedisKey(key));
        if (authBizLog == null)
        {
            return CallResult.Fail<long>("授权请求已过期");
        }

        if (authBizLog.create_user_id != currentLoginUser.UserId)
        {
            return CallResult.Fail<long>("非当前用户的授权请求");
        }

        if (authBizLog.create_ip != ip)
        {
            return CallResult.Fail<long>("发起授权请求IP发生变化");
        }

        // The record must belong to this user and this IP before its status is checked. A pending
        // request returns the polling state code, so the client can retry. A granted request
        // returns the approver's id, for example the requester's own id when it was granted at
        // creation.
        if (authBizLog.auth_status == EnumAuthBizStatus.待授权)
        {
            return CallResult.Fail<long>("尚未授权，请稍候", EnumStateCode.polling);
        }

        if (authBizLog.auth_status == EnumAuthBizStatus.已拒绝)
        {
            return CallResult.Fail<long>("授权请求已被拒绝", EnumStateCode.unauthorized);
        }

        if (authBizLog.auth_status == EnumAuthBizStatus.已授权)
        {
            if (authBizLog.auth_user_id.HasValue)
            {
                return CallResult.Ok(authBizLog.auth_user_id.Value, "授权请求已授权");
            }
        }

        // A granted record with no approver id also ends here.
        return CallResult.Fail<long>("授权请求状态异常");
    }

    public bool UpdateBizNo(long authLogId, string bizNo)
    {
        // Only the database row is changed; the cached Redis copy keeps its old biz_no.
        var request = _authBizLogOtherRepository.Get(authLogId);
        if (request == null)
        {
            return false;
        }

        request.biz_no = bizNo;
        request.update_time = DateTime.Now;
        _authBizLogOtherRepository.Update(request,true);
        return true;
    }
}
