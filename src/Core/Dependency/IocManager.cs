using Autofac;

namespace BRIVELIN.Core.Dependency;

/// <summary>
/// Holds the app's root container, which the host sets at start.
/// </summary>
public static class IocManager
{
    /// <summary>
    /// The root Autofac scope that the filters begin their scopes on.
    /// </summary>
    public static ILifetimeScope Container { get; set; } = null!;
}
