using System.ComponentModel.DataAnnotations.Schema;
using BRIVELIN.Core.Entity;

namespace BRIVELIN.Common.Base.Models.Entitys.OperateLog;

/// <summary>
/// 操作日志
/// </summary>
[Table("erp_operate_log")]
public class ERPOperateLog : EntityBase
{
    /// <summary>
    /// 请求地址
    /// </summary>
    public string action_url { get; set; } = "";

    /// <summary>
    /// 业务类型
    /// </summary>
    public EnumOperateLogSourceBizType source_biz_type { get; set; }

    /// <summary>
    /// 业务类型名称
    /// </summary>
    public string? source_biz_name { get; set; }

    /// <summary>
    /// 模块类型
    /// </summary>
    public EnumOperateLogModuleType module_type { get; set; }

    /// <summary>
    /// 门店ID
    /// </summary>
    public long store_id { get; set; }

    /// <summary>
    /// 操作人ID
    /// </summary>
    public long emp_id { get; set; }

    /// <summary>
    /// 操作人名称
    /// </summary>
    public string? emp_name { get; set; }

    /// <summary>
    /// 来源IP
    /// </summary>
    public string? source_ip { get; set; }

    /// <summary>
    /// 请求内容
    /// </summary>
    public string? request_content { get; set; }

    /// <summary>
    /// 响应内容
    /// </summary>
    public string? response_content { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime create_time { get; set; }

    /// <summary>
    /// 完成时间
    /// </summary>
    public DateTime? complete_time { get; set; }
}
