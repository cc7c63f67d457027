/*
 * Read-only lookup over a collection: every entity, or one by key.
 */
namespace TalriTec.Data.Repositories;

public interface IReadRepository<in TKey, TEntity>
{
    IReadOnlyList<TEntity> GetAll();
    TEntity? GetById(TKey id);
}
