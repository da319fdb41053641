using Microsoft.AspNetCore.Http;

namespace BRIVELIN.AspNetCore.Mvc.Extensions;

/// <summary>
/// The current request's HttpContext, where the host registered the HttpContextAccessor.
/// </summary>
public static class NHttpContext
{
    private static readonly IHttpContextAccessor Accessor = new HttpContextAccessor();

    public static HttpContext Current => Accessor.HttpContext!;
}
