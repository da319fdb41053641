/*
 * Lists the business operations that can need authorization, numbered from 1, each tagged with a
 * Description attribute giving its Chinese label.
 */
using System.ComponentModel;

namespace BRIVELIN.Common.Web.Models
{
    /// <summary>
    ///  授权业务类型
    /// </summary>
    public enum EnumAuthBizType
    {
        [Description("销售退货")]
        SaleOrderGoodsReturn = 1,
        [Description("销售手工打折")]
        SaleOrderManualDiscount = 2,
        [Description("销售换货")]
        SaleOrderGoodsExchange = 3,
        [Description("销售挂单取消")]
        SaleOrderPendingCancel = 4,
        [Description("未结算销售单取消")]
        NotSettledSaleOrderCancel = 5,
        [Description("书店POS下班点核")]
        POSOffDutyCheckCash = 6,
    }
}
