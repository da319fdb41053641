/*
 * Generic EF Core repository over EfCoreOtherDbContext for any EntityBase entity. Insert and
 * Update only track the entity unless autoSave is true. In that case SaveChanges commits every
 * pending change in the shared context, not only this entity.
 */
using BRIVELIN.Core.Entity;
using BRIVELIN.EntityFrameworkCore.DbContexts;

namespace BRIVELIN.EntityFrameworkCore.Repositories;

public class OtherRepository<TEntity, TKey> : IOtherRepository<TEntity, TKey> where TEntity : EntityBase
{
    private readonly EfCoreOtherDbContext _context;

    public OtherRepository(EfCoreOtherDbContext context)
    {
        _context = context;
    }

    /// <summary>
    /// Find returns a tracked instance before it queries the database.
    /// </summary>
    public TEntity? Get(TKey id) => _context.Set<TEntity>().Find(id);

    public TEntity Insert(TEntity entity, bool autoSave = false)
    {
        _context.Add(entity);
        if (autoSave)
        {
            _context.SaveChanges();
        }

        return entity;
    }

    public TEntity Update(TEntity entity, bool autoSave = false)
    {
        _context.Update(entity);
        if (autoSave)
        {
            _context.SaveChanges();
        }

        return entity;
    }
}
