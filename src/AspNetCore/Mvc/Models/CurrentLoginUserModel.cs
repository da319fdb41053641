namespace BRIVELIN.AspNetCore.Mvc.Models;

/// <summary>
/// The signed-in user.
/// </summary>
public class CurrentLoginUserModel
{
    public long UserId { get; set; }

    public string UserName { get; set; } = "";

    /// <summary>
    /// The user's org, which is the tenant.
    /// </summary>
    public Guid OrgId { get; set; }
}
