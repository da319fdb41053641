using System.ComponentModel.DataAnnotations.Schema;
using BRIVELIN.Core.Entity;

namespace BRIVELIN.Common.Web.Models.Entitys;

/// <summary>
///  授权操作日志
/// </summary>
[Serializable]
[Table("erp_auth_biz_log")]
public class AuthBizLog : EntityBase
{
    /// <summary>
    /// 门店ID
    /// </summary>
    public long store_id { get; set; }

    /// <summary>
    /// 门店名称
    /// </summary>
    [NotMapped]
    public string? store_name { get; set; }


    /// <summary>
    /// 业务模块
    /// </summary>
    public EnumAuthModule? module { get; set; }


    /// <summary>
    /// 操作类型
    /// </summary>
    public EnumAuthBizType biz_type { get; set; }

    /// <summary>
    /// 业务编号
    /// </summary>
    public string? biz_no { get; set; }

    /// <summary>
    /// 业务内容
    /// </summary>
    public string? biz_content { get; set; }

    /// <summary>
    /// 授权状态
    /// </summary>
    public EnumAuthBizStatus auth_status { get; set; }

    /// <summary>
    /// 拒绝原因
    /// </summary>
    public string? reason { get; set; }

    /// <summary>
    /// 授权码
    /// </summary>
    [NotMapped]
    public string? key { get; set; }

    #region 发起人

    /// <summary>
    /// 发起人ID
    /// </summary>
    public long create_user_id { get; set; }

    /// <summary>
    /// 发起人名称
    /// </summary>
    public string create_user_name { get; set; }

    /// <summary>
    /// 发起人IP
    /// </summary>
    public string create_ip { get; set; }
    #endregion

    #region 授权人

    /// <summary>
    /// 授权人ID
    /// </summary>
    public long? auth_user_id { get; set; }

    /// <summary>
    /// 授权人名称
    /// </summary>
    public string? auth_user_name { get; set; }

    /// <summary>
    /// 授权时间
    /// </summary>
    public DateTime? auth_time { get; set; }


    /// <summary>
    /// 授权IP
    /// </summary>
    public string? auth_ip { get; set; }

    #endregion

    /// <summary>
    ///  创建时间
    /// </summary>
    public DateTime create_time { get; set; }

    /// <summary>
    /// 更新时间
    /// </summary>
    public DateTime update_time { get; set; }
}
