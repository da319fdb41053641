namespace BRIVELIN.Core.Dependency;

/// <summary>
/// Marks a service that the container registers, as its interfaces, by scanning the assemblies.
/// </summary>
public interface IDependency
{
}
