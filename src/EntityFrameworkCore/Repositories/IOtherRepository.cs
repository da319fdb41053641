using BRIVELIN.Core.Entity;

namespace BRIVELIN.EntityFrameworkCore.Repositories;

/// <summary>
/// An entity's table in the ERP database.
/// </summary>
public interface IOtherRepository<TEntity, TKey> where TEntity : EntityBase
{
    /// <summary>
    /// The entity, or null where there is none.
    /// </summary>
    TEntity? Get(TKey id);

    TEntity Insert(TEntity entity, bool autoSave = false);

    TEntity Update(TEntity entity, bool autoSave = false);
}
