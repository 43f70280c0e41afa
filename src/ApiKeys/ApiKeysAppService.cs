/*
 * CRUD service for API key entities that adds two steps to the inherited create, update and delete
 * flow: it generates the key value before creating, and it evicts the cached key info, stored
 * under the key string, after updating or deleting. Each operation gets its own permission policy,
 * set in the constructor.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;
using Ixtetor.Galralin.ApiKeyAuthorization.ApiKeys;
using Ixtetor.Galralin.Application.Dtos;
using Ixtetor.Galralin.Application.Services;
using Ixtetor.Galralin.Domain.Repositories;
using Guid = System.Guid;
using Ixtetor.Galralin.ApiKeyAuthorization.Core.ApiKeys;
using Ixtetor.Galralin.Caching;

namespace Ixtetor.Galralin.ApiKeyAuthorization.ApiKeys;

[Authorize("ApiKeyAuthorization.ApiKeys")]
public class ApiKeysAppService : CrudAppService<
        ApiKey,
        ApiKeyDto,
        Guid,
        PagedAndSortedResultRequestDto,
        ApiKeyCreateDto,
        ApiKeyUpdateDto>, IApiKeysAppService
{
    private readonly IDistributedCache<ApiKeyInfo, string> _distributedCache;
    private readonly IApiKeyGenerator _apiKeyGenerator;

    public ApiKeysAppService(
        IRepository<ApiKey, Guid> repository, 
        IDistributedCache<ApiKeyInfo, string> distributedCache
        , IApiKeyGenerator apiKeyGenerator) : base(repository)
    {
        _distributedCache = distributedCache;
        _apiKeyGenerator = apiKeyGenerator;

        GetListPolicyName = "ApiKeyAuthorization.ApiKeys";
        GetPolicyName = "ApiKeyAuthorization.ApiKeys";
        CreatePolicyName = "ApiKeyAuthorization.ApiKeys.Create";
        UpdatePolicyName = "ApiKeyAuthorization.ApiKeys.Update";
        DeletePolicyName = "ApiKeyAuthorization.ApiKeys.Delete";
    }

    public override async Task<ApiKeyDto> CreateAsync(ApiKeyCreateDto input)
    {
        // Any key the client sent is replaced by a generated one, built from the current user's id
        // and the given name, before the base create saves it.
        input.Key = await _apiKeyGenerator.GenerateAsync(CurrentUser.Id, input.Name);
        return await base.CreateAsync(input);
    }

    public override async Task<ApiKeyDto> UpdateAsync(Guid id, ApiKeyUpdateDto input)
    {
        var result = await base.UpdateAsync(id, input);
        // Eviction uses the key from the saved result, so the next cache read reloads the changed
        // entry.
        await _distributedCache.RemoveAsync(result.Key);
        return result;
    }

    public override async Task DeleteAsync(Guid id)
    {
        // The key is read before deleting, while the entity still exists; an unknown id skips
        // eviction and goes straight to the base delete.
        var entity = await Repository.FindAsync(id);
        if (entity != null) await _distributedCache.RemoveAsync(entity.Key);
        await base.DeleteAsync(id);
    }
}
