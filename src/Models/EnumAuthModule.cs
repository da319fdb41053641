/*
 * Modules that can raise an authorization request, numbered implicitly from 0.
 */
namespace BRIVELIN.Common.Web.Models
{
    /// <summary>
    ///  授权请求模块
    /// </summary>
    public enum EnumAuthModule
    {
        平台,
        门店后台,
        ERP小程序,
        书店POS,
        UMP,
    }
}
