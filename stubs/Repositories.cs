// Stands in for the Galralin framework.
using System.Collections.Concurrent;

namespace Ixtetor.Galralin.Domain.Repositories;

public class Entity<TKey>
{
    public TKey Id { get; set; }
    public Dictionary<string, object> ExtraProperties { get; set; } = [];
    public string ConcurrencyStamp { get; set; } = Guid.NewGuid().ToString("N");
}

public interface IRepository<TEntity, TKey>
{
    Task<TEntity> FindAsync(TKey id);
    Task<TEntity> GetAsync(TKey id);
    Task<TEntity> InsertAsync(TEntity entity);
    Task DeleteAsync(TKey id);
}

public class MemoryRepository<TEntity, TKey> : IRepository<TEntity, TKey> where TEntity : Entity<TKey>
{
    private static readonly ConcurrentDictionary<TKey, TEntity> Store = new();

    protected IQueryable<TEntity> Entities => Store.Values.AsQueryable();

    public Task<TEntity> FindAsync(TKey id) => Task.FromResult(Store.GetValueOrDefault(id));

    public async Task<TEntity> GetAsync(TKey id) => await FindAsync(id) ?? throw new KeyNotFoundException($"{typeof(TEntity).Name} {id} not found");

    public Task<TEntity> InsertAsync(TEntity entity) => Task.FromResult(Store[entity.Id] = entity);

    public Task DeleteAsync(TKey id) => Task.FromResult(Store.TryRemove(id, out _));
}
