using System.Security.Claims;
using BRIVELIN.AspNetCore.Mvc.Models;
using Microsoft.AspNetCore.Http;

namespace BRIVELIN.AspNetCore.Mvc.Extensions;

public static class HttpContextExtensions
{
    /// <summary>
    /// The claim that holds the user's org id.
    /// </summary>
    public const string OrgIdClaim = "OrgId";

    /// <summary>
    /// The signed-in user, from the claims: NameIdentifier, Name and OrgId.
    /// </summary>
    public static CurrentLoginUserModel CurrentUser(this HttpContext context)
    {
        var user = context.User;
        return new CurrentLoginUserModel
        {
            UserId = long.TryParse(user.FindFirstValue(ClaimTypes.NameIdentifier), out var userId) ? userId : 0,
            UserName = user.FindFirstValue(ClaimTypes.Name) ?? "",
            OrgId = Guid.TryParse(user.FindFirstValue(OrgIdClaim), out var orgId) ? orgId : Guid.Empty
        };
    }

    /// <summary>
    /// The tenant id: the signed-in user's org id.
    /// </summary>
    public static string CurrentCustomerId(this HttpContext context) => context.CurrentUser().OrgId.ToString();

    /// <summary>
    /// The first address of X-Forwarded-For where present, else the connection's remote address.
    /// </summary>
    public static string GetClientIp(this HttpContext context)
    {
        var forwarded = context.Request.Headers["X-Forwarded-For"].FirstOrDefault();
        if (!string.IsNullOrWhiteSpace(forwarded))
        {
            return forwarded.Split(',')[0].Trim();
        }

        return context.Connection.RemoteIpAddress?.ToString() ?? "";
    }
}
