/*
 * Models a user-owned API key with an active flag and optional expiry, plus DTOs for create, read,
 * update, filtered listing and Excel export. The repository narrows the stored keys with optional
 * filters, where a null argument switches that filter off. It returns either a sorted page or the
 * total count over the same filters. The manager creates keys with a fresh Guid and updates only
 * name, active flag and expiry, guarded by an optimistic check on ConcurrencyStamp.
 */
using System.Data;
using System.Linq.Dynamic.Core;
using Ixtetor.Galralin.Application.Dtos;
using Ixtetor.Galralin.Domain.Repositories;
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.ApiKeyAuthorization.MyApiKeys;

public class MyApiKey : Entity<Guid>
{
    public string Name { get; set; }
    public bool Active { get; set; }
    public string Key { get; set; }
    public Guid UserId { get; set; }
    public DateTime? ExpireAt { get; set; }
}

public class MyApiKeyExcelDto
{
    public string Name { get; set; }
    public bool Active { get; set; }
    public string Key { get; set; }
    public DateTime? ExpireAt { get; set; }
}

public class MyApiKeyCreateDto : MyApiKeyExcelDto;

/// <summary>
/// ConcurrencyStamp is the value that MyApiKeyManager.UpdateAsync compares against before it
/// applies an update.
/// </summary>
public class MyApiKeyDto : MyApiKeyExcelDto
{
    public Guid Id { get; set; }
    public string ConcurrencyStamp { get; set; }
}

/// <summary>
/// Omits Key and UserId, which MyApiKeyManager.UpdateAsync also leaves untouched.
/// </summary>
public class MyApiKeyUpdateDto
{
    public string Name { get; set; }
    public bool Active { get; set; }
    public DateTime? ExpireAt { get; set; }
    public string ConcurrencyStamp { get; set; }
}

public class GetMyApiKeysInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public string Name { get; set; }
    public bool? Active { get; set; }
    public DateTime? ExpireAtMin { get; set; }
    public DateTime? ExpireAtMax { get; set; }
}

/// <summary>
/// Has the same filters as GetMyApiKeysInput plus Key and a DownloadToken, but no paging fields.
/// </summary>
public class MyApiKeyExcelDownloadDto
{
    public string DownloadToken { get; set; }
    public string FilterText { get; set; }
    public string Name { get; set; }
    public bool? Active { get; set; }
    public DateTime? ExpireAtMin { get; set; }
    public DateTime? ExpireAtMax { get; set; }
    public string Key { get; set; }
}

public interface IMyApiKeysAppService;

public interface IMyApiKeyRepository : IRepository<MyApiKey, Guid>
{
    Task<List<MyApiKey>> GetListAsync(string filterText, string name, bool? active, DateTime? expireAtMin, DateTime? expireAtMax, string key, Guid? userId, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);
    Task<long> GetCountAsync(string filterText, string name, bool? active, DateTime? expireAtMin, DateTime? expireAtMax, string key, Guid? userId);
}

public class MyApiKeyRepository : MemoryRepository<MyApiKey, Guid>, IMyApiKeyRepository, ITransientDependency
{
    /// <summary>
    /// Filters, then sorts with a Dynamic LINQ string, then skips and takes. A null or blank
    /// sorting falls back to Name ascending, and "Name desc" reverses the order. Example: keys ci,
    /// laptop and phone with skipCount 1 and maxResultCount 1 give only laptop. An unknown property
    /// name in sorting makes the Dynamic LINQ parser throw.
    /// </summary>
    public Task<List<MyApiKey>> GetListAsync(string filterText, string name, bool? active, DateTime? expireAtMin, DateTime? expireAtMax, string key, Guid? userId, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0) =>
        Task.FromResult(Filter(filterText, name, active, expireAtMin, expireAtMax, key, userId).OrderBy(string.IsNullOrWhiteSpace(sorting) ? nameof(MyApiKey.Name) : sorting).Skip(skipCount).Take(maxResultCount).ToList());

    /// <summary>
    /// Counts every match with no sorting or paging, so with the same filters it gives the total
    /// behind a page from GetListAsync.
    /// </summary>
    public Task<long> GetCountAsync(string filterText, string name, bool? active, DateTime? expireAtMin, DateTime? expireAtMax, string key, Guid? userId) =>
        Task.FromResult(Filter(filterText, name, active, expireAtMin, expireAtMax, key, userId).LongCount());

    /// <summary>
    /// Each Where passes everything when its argument is null, so a null userId returns keys of all
    /// users. filterText matches either Name or Key, and an empty string matches every non-null
    /// text. A key with no ExpireAt fails any expiry bound, because a lifted comparison with null
    /// is false.
    /// </summary>
    private IQueryable<MyApiKey> Filter(string filterText, string name, bool? active, DateTime? expireAtMin, DateTime? expireAtMax, string key, Guid? userId) => Entities
        .Where(e => filterText == null || e.Name.Contains(filterText) || e.Key.Contains(filterText))
        .Where(e => name == null || e.Name.Contains(name))
        .Where(e => active == null || e.Active == active)
        .Where(e => expireAtMin == null || e.ExpireAt >= expireAtMin)
        .Where(e => expireAtMax == null || e.ExpireAt <= expireAtMax)
        .Where(e => key == null || e.Key.Contains(key))
        .Where(e => userId == null || e.UserId == userId);
}

public class MyApiKeyManager(IMyApiKeyRepository myApiKeyRepository) : ITransientDependency
{
    /// <summary>
    /// Assigns a new random Id itself, so callers cannot choose one, and returns the repository's
    /// InsertAsync result.
    /// </summary>
    public Task<MyApiKey> CreateAsync(string name, bool active, string key, Guid userId, DateTime? expireAt) =>
        myApiKeyRepository.InsertAsync(new MyApiKey { Id = Guid.NewGuid(), Name = name, Active = active, Key = key, UserId = userId, ExpireAt = expireAt });

    public async Task<MyApiKey> UpdateAsync(Guid id, string name, bool active, DateTime? expireAt, string concurrencyStamp)
    {
        var myApiKey = await myApiKeyRepository.GetAsync(id);
        // A null stamp skips the check, and any other value must equal the stored one. Example:
        // two clients read stamp A, and the first update stores stamp B. The second client still
        // sends A and gets DBConcurrencyException.
        if (concurrencyStamp != null && concurrencyStamp != myApiKey.ConcurrencyStamp) throw new DBConcurrencyException($"MyApiKey {id} was changed by another request");
        myApiKey.Name = name;
        myApiKey.Active = active;
        myApiKey.ExpireAt = expireAt;
        // Issuing a new stamp on every update makes any stamp read earlier stale.
        myApiKey.ConcurrencyStamp = Guid.NewGuid().ToString("N");
        // No repository call follows; the fields were changed on the object that GetAsync
        // returned.
        return myApiKey;
    }
}
