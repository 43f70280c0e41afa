// Stands in for the Galralin framework.
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;

namespace Ixtetor.Galralin.Caching;

public interface IDistributedCache<TCacheItem, TCacheKey>
{
    Task<TCacheItem> GetAsync(TCacheKey key);
    Task SetAsync(TCacheKey key, TCacheItem value, DistributedCacheEntryOptions options);
    Task RemoveAsync(TCacheKey key);
}

public class MemoryDistributedCache<TCacheItem, TCacheKey> : IDistributedCache<TCacheItem, TCacheKey>
{
    private readonly MemoryCache _cache = new(new MemoryCacheOptions());

    public Task<TCacheItem> GetAsync(TCacheKey key) => Task.FromResult(_cache.Get<TCacheItem>(key));

    public Task SetAsync(TCacheKey key, TCacheItem value, DistributedCacheEntryOptions options) =>
        Task.FromResult(_cache.Set(key, value, new MemoryCacheEntryOptions { AbsoluteExpirationRelativeToNow = options.AbsoluteExpirationRelativeToNow }));

    public Task RemoveAsync(TCacheKey key)
    {
        _cache.Remove(key);
        return Task.CompletedTask;
    }
}
