/*
 * Business types recorded by the operation log, with Description display names.
 */
using System.ComponentModel;

namespace BRIVELIN.Common.Base.Models.Entitys.OperateLog;

/// <summary>
/// 操作日志业务类型
/// </summary>
public enum EnumOperateLogSourceBizType
{
    [Description("销售退货")]
    SaleOrderGoodsReturn = 1,
}
