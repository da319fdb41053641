namespace BRIVELIN.Common.Web.Models
{
    /// <summary>
    ///  授权状态 1待授权 2已授权 3已拒绝
    /// </summary>
    public enum EnumAuthBizStatus
    {
        /// <summary>
        /// Values start at 1, so 0 never names a status; keep existing numbers fixed.
        /// </summary>
        待授权 = 1,
        已授权 = 2,
        已拒绝 = 3
    }
}
