namespace BRIVELIN.Core.Entity;

/// <summary>
/// An entity with a long key.
/// </summary>
public abstract class EntityBase
{
    public long id { get; set; }
}
