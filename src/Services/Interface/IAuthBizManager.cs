using BRIVELIN.AspNetCore.Mvc.Models;
using BRIVELIN.Common.Web.Models;
using BRIVELIN.Common.Web.Models.Entitys;
using BRIVELIN.Core.Dependency;
using BRIVELIN.Core.Domain;

namespace BRIVELIN.Common.Web.Services.Interface
{
    /// <summary>
    /// Supervisor approval flow: a till user creates a request, a supervisor audits it, and the
    /// returned key is checked before the action goes ahead.
    /// </summary>
    public interface IAuthBizManager : IDependency
    {
        /// <summary>
        /// 创建授权申请
        /// </summary>
        /// <param name="storeId"></param>
        /// <param name="currentUser"></param>
        /// <param name="ip"></param>
        /// <param name="authModule"></param>
        /// <param name="bizType"></param>
        /// <param name="reqContent"></param>
        /// <param name="reqBizNo"></param>
        /// <returns></returns>
        string CreateAuthRequest(long storeId, CurrentLoginUserModel currentUser, string ip, EnumAuthModule authModule, EnumAuthBizType bizType, string reqContent, string reqBizNo = null);

        /// <summary>
        /// 审核授权, 由主管来处理
        /// </summary>
        /// <param name="currentLoginUser"></param>
        /// <param name="authLogId"></param>
        /// <param name="authStatus"></param>
        /// <param name="reason"></param>
        /// <param name="ip"></param>
        /// <returns></returns>
        CallResult AuditAuthRequest(CurrentLoginUserModel currentLoginUser, long authLogId, EnumAuthBizStatus authStatus, string reason, string ip);

        /// <summary>
        /// 根据授权id，获取授权日志详情
        /// </summary>
        /// <param name="authLogId"></param>
        /// <returns></returns>
        CallResult<AuthBizLog> GetAuthRequest(long authLogId);

        /// <summary>
        /// 检查授权状态是否可用
        /// </summary>
        /// <param name="currentLoginUser"></param>
        /// <param name="key"></param>
        /// <param name="ip"></param>
        /// <returns></returns>
        CallResult<long> CheckAuthRequest(CurrentLoginUserModel currentLoginUser, string key, string ip);

        /// <summary>
        /// 将授权Key，转换为Id
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        long? ConvertAuthCodeToId(string key);

        /// <summary>
        /// 修改业务对象编号
        /// </summary>
        /// <param name="authLogId"></param>
        /// <param name="bizNo"></param>
        /// <returns></returns>
        bool UpdateBizNo(long authLogId, string bizNo);
    }
}
