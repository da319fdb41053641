namespace BRIVELIN.Core.Domain;

/// <summary>
/// The state code of a call's result.
/// </summary>
public enum EnumStateCode
{
    success = 200,
    /// <summary>
    /// Not handled yet: ask again later.
    /// </summary>
    polling = 202,
    fail = 400,
    unauthorized = 401,
}
