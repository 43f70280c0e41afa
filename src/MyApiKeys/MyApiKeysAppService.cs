/*
 * Lets the signed-in user list, read, create, update, delete and export their own API keys, with
 * ownership checked through CheckOwner against the key's UserId. Excel export takes two calls.
 * GetDownloadTokenAsync caches a short-lived token together with the caller's user id. The
 * anonymous GetListAsExcelFileAsync then accepts that token in place of a login and filters rows
 * by the cached user id.
 */
using Ixtetor.Galralin.Content;
using Ixtetor.Galralin.Users;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Ixtetor.Galralin.Application.Dtos;
using Ixtetor.Galralin.Application.Services;
using Ixtetor.Galralin.ApiKeyAuthorization.Shared;
using Ixtetor.Galralin.ApiKeyAuthorization.ApiKeys;
using Ixtetor.Galralin.Authorization;
using Ixtetor.Galralin.Caching;
using Ixtetor.Galralin.Domain.Repositories;
using MiniExcelLibs;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Caching.Distributed;

namespace Ixtetor.Galralin.ApiKeyAuthorization.MyApiKeys;

/// <summary>
/// A cache entry keyed by the token string; UserId carries the requester's identity into the
/// anonymous export request.
/// </summary>
[Serializable]
public class MyApiKeyExcelDownloadTokenCacheItem
{
    public string Token { get; set; }

    public Guid UserId { get; set; }
}

[Authorize("ApiKeyAuthorization.MyApiKeys")]
public class MyApiKeysAppService : ApplicationService, IMyApiKeysAppService
{
    private readonly IDistributedCache<MyApiKeyExcelDownloadTokenCacheItem, string> _excelDownloadTokenCache;
    private readonly IMyApiKeyRepository _myApiKeyRepository;
    private readonly MyApiKeyManager _myApiKeyManager;
    private readonly IApiKeyGenerator _apiKeyGenerator;

    public MyApiKeysAppService(IMyApiKeyRepository myApiKeyRepository, MyApiKeyManager myApiKeyManager, IDistributedCache<MyApiKeyExcelDownloadTokenCacheItem, string> excelDownloadTokenCache, IApiKeyGenerator apiKeyGenerator)
    {
        _excelDownloadTokenCache = excelDownloadTokenCache;
        _myApiKeyRepository = myApiKeyRepository;
        _myApiKeyManager = myApiKeyManager;
        _apiKeyGenerator = apiKeyGenerator;
    }

    public virtual async Task<PagedResultDto<MyApiKeyDto>> GetListAsync(GetMyApiKeysInput input)
    {
        // Both the count and the page pass null for the key filter plus the current user's id, so
        // the totals and items cover only that user's keys.
        var totalCount = await _myApiKeyRepository.GetCountAsync(input.FilterText, input.Name, input.Active, input.ExpireAtMin, input.ExpireAtMax, null, this.CurrentUser.GetId());
        var items = await _myApiKeyRepository.GetListAsync(input.FilterText, input.Name, input.Active, input.ExpireAtMin, input.ExpireAtMax, null, this.CurrentUser.GetId(), input.Sorting, input.MaxResultCount, input.SkipCount);
        return new PagedResultDto<MyApiKeyDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<MyApiKey>, List<MyApiKeyDto>>(items)
        };
    }

    public virtual async Task<MyApiKeyDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<MyApiKey, MyApiKeyDto>(CheckOwner(await _myApiKeyRepository.GetAsync(id)));
    }

    [Authorize("ApiKeyAuthorization.MyApiKeys.Delete")]
    public virtual async Task DeleteAsync(Guid id)
    {
        // FindAsync may yield null, which CheckOwner returns unchanged; a key owned by another
        // user throws before the delete runs.
        CheckOwner(await _myApiKeyRepository.FindAsync(id));
        await _myApiKeyRepository.DeleteAsync(id);
    }

    [Authorize("ApiKeyAuthorization.MyApiKeys.Create")]
    public virtual async Task<MyApiKeyDto> CreateAsync(MyApiKeyCreateDto input)

    {
        // The key is generated on the server from the user id and name, overwriting any Key the
        // client sent.
        input.Key = await _apiKeyGenerator.GenerateAsync(CurrentUser.Id, input.Name);
        var myApiKey = await _myApiKeyManager.CreateAsync(
            input.Name, input.Active, input.Key, CurrentUser.GetId(), input.ExpireAt
        );

        return ObjectMapper.Map<MyApiKey, MyApiKeyDto>(myApiKey);
    }

    [Authorize("ApiKeyAuthorization.MyApiKeys.Edit")]
    public virtual async Task<MyApiKeyDto> UpdateAsync(Guid id, MyApiKeyUpdateDto input)

    {
        // Ownership is checked before the manager applies the change, and the concurrency stamp is
        // passed on to the manager.
        CheckOwner(await _myApiKeyRepository.GetAsync(id));
        var myApiKey = await _myApiKeyManager.UpdateAsync(
            id, input.Name, input.Active, input.ExpireAt, input.ConcurrencyStamp
        );

        return ObjectMapper.Map<MyApiKey, MyApiKeyDto>(myApiKey);
    }

    [AllowAnonymous]
    public virtual async Task<IRemoteStreamContent> GetListAsExcelFileAsync(MyApiKeyExcelDownloadDto input)
    {
        var downloadToken = await _excelDownloadTokenCache.GetAsync(input.DownloadToken);
        // The token must exist in the cache and match its stored copy; an expired or unknown token
        // throws an authorization exception.
        if (downloadToken == null || input.DownloadToken != downloadToken.Token)
        {
            throw new GalralinAuthorizationException("Invalid download token: " + input.DownloadToken);
        }

        // No user is signed in here, so rows are filtered by the user id saved with the token;
        // unlike GetListAsync, this call applies the Key filter.
        var items = await _myApiKeyRepository.GetListAsync(input.FilterText, input.Name, input.Active, input.ExpireAtMin, input.ExpireAtMax, input.Key, downloadToken.UserId);

        var memoryStream = new MemoryStream();
        await MiniExcel.SaveAsAsync(memoryStream, ObjectMapper.Map<List<MyApiKey>, List<MyApiKeyExcelDto>>(items));
        // Rewinds the stream after MiniExcel writes to it, so the returned content is read from
        // the start.
        memoryStream.Seek(0, SeekOrigin.Begin);
        
        return new RemoteStreamContent(memoryStream, "MyApiKeys.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
    }

    public async Task<DownloadTokenResultDto> GetDownloadTokenAsync()
    {
        // Format "N" gives 32 hex digits without hyphens, used as both the cache key and the token
        // value.
        var token = Guid.NewGuid().ToString("N");

        // The entry expires 30 seconds after it is set, so the export request must follow soon
        // after.
        await _excelDownloadTokenCache.SetAsync(
            token,
            new MyApiKeyExcelDownloadTokenCacheItem { Token = token, UserId = CurrentUser.GetId() },
            new DistributedCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(30)
            });

        return new DownloadTokenResultDto
        {
            Token = token
        };
    }

    /// <summary>
    /// Returns the key unchanged if it is null or owned by the current user; otherwise it throws,
    /// naming the key's id.
    /// </summary>
    private MyApiKey CheckOwner(MyApiKey myApiKey)
    {
        if (myApiKey != null && myApiKey.UserId != CurrentUser.GetId())
        {
            throw new GalralinAuthorizationException("Not the current user's API key: " + myApiKey.Id);
        }

        return myApiKey;
    }
}
