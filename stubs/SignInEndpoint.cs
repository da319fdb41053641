// Stand-in for the ERP's sign-in service, which isn't here: signs a user in with ASP.NET Core's
// bearer token scheme from the user id, name and org id it is given, and checks no password.
using System.Security.Claims;
using BRIVELIN.AspNetCore.Mvc.Extensions;
using Microsoft.AspNetCore.Authentication.BearerToken;

namespace Example.Stubs;

public static class SignInEndpoint
{
    /// <summary>
    /// POST /signin?userId=&amp;userName=&amp;orgId= answers with the bearer token.
    /// </summary>
    public static void MapSignIn(this IEndpointRouteBuilder endpoints)
    {
        endpoints.MapPost("/signin", (long userId, string userName, Guid orgId) => Results.SignIn(
            new ClaimsPrincipal(new ClaimsIdentity(new[]
            {
                new Claim(ClaimTypes.NameIdentifier, userId.ToString()),
                new Claim(ClaimTypes.Name, userName),
                new Claim(HttpContextExtensions.OrgIdClaim, orgId.ToString())
            }, BearerTokenDefaults.AuthenticationScheme)),
            authenticationScheme: BearerTokenDefaults.AuthenticationScheme));
    }
}
