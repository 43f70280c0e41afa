/*
 * Runs two xUnit tests, each against a service provider built from the application module when its
 * test class instance is created. The first creates a key through ApiKeysAppService and expects a
 * generated key in place of the supplied one. It also expects updating or deleting that key to
 * remove its ApiKeyInfo cache entry. The second switches CurrentUser.Id to check per-user listing,
 * sorting and paging, and rejection of a stale concurrency stamp. It then checks that an Excel
 * download works with a valid token after sign-out and fails with a wrong one.
 */
#:package xunit.v3@3.2.2
#:project ../src/Ixtetor.Galralin.ApiKeyAuthorization.csproj
#:property PublishAot=false
using Ixtetor.Galralin.ApiKeyAuthorization.ApiKeys;
using Ixtetor.Galralin.ApiKeyAuthorization.Core.ApiKeys;
using Ixtetor.Galralin.ApiKeyAuthorization.MyApiKeys;
using Ixtetor.Galralin.Caching;
using Ixtetor.Galralin.Modularity;
using Ixtetor.Galralin.Users;
using Microsoft.Extensions.DependencyInjection;
using MiniExcelLibs;
using Xunit;

namespace Ixtetor.Galralin.ApiKeyAuthorization;

public class ApiKeyAuthorizationTests
{
    private readonly IServiceProvider _services = GalralinModule.CreateApplication<ApiKeyAuthorizationApplicationModule>();

    [Fact]
    public async Task AdministratorsKeys()
    {
        var service = _services.GetRequiredService<ApiKeysAppService>();
        var cache = _services.GetRequiredService<IDistributedCache<ApiKeyInfo, string>>();
        var apiKey = await service.CreateAsync(new() { Name = "deploy-bot", Key = "my-own-key" });
        // The supplied "my-own-key" is not kept: 64 characters is the length ApiKeyGenerator
        // produces.
        Assert.Equal(64, apiKey.Key.Length);
        await cache.SetAsync(apiKey.Key, new(), new());
        // An update with an empty DTO keeps the key but must evict its cache entry.
        Assert.Equal(apiKey.Key, (await service.UpdateAsync(apiKey.Id, new())).Key);
        Assert.Null(await cache.GetAsync(apiKey.Key));
        await cache.SetAsync(apiKey.Key, new(), new());
        await service.DeleteAsync(apiKey.Id);
        Assert.Null(await cache.GetAsync(apiKey.Key));
    }

    [Fact]
    public async Task UsersOwnKeys()
    {
        var user = _services.GetRequiredService<CurrentUser>();
        var service = _services.GetRequiredService<MyApiKeysAppService>();
        user.Id = Guid.NewGuid();
        await service.CreateAsync(new() { Name = "other" });
        user.Id = Guid.NewGuid();
        var laptop = await service.CreateAsync(new() { Name = "laptop", Active = true });
        await service.CreateAsync(new() { Name = "phone" });
        await service.CreateAsync(new() { Name = "ci", Active = true });
        // The key named other belongs to the earlier user, so only these three appear, in default
        // Name order.
        Assert.Equal(["ci", "laptop", "phone"], (await service.GetListAsync(new())).Items.Select(k => k.Name));
        var page = await service.GetListAsync(new() { Active = true, Sorting = "Name desc", MaxResultCount = 1 });
        // TotalCount covers both active keys before paging, while the single item is the first by
        // descending name.
        Assert.Equal((2, "laptop"), (page.TotalCount, page.Items.Single().Name));
        await service.UpdateAsync(laptop.Id, new() { Name = "laptop" });
        // The previous update replaced the stamp, so the stamp returned at creation is now stale.
        await Assert.ThrowsAsync<System.Data.DBConcurrencyException>(() => service.UpdateAsync(laptop.Id, new() { ConcurrencyStamp = laptop.ConcurrencyStamp }));
        var token = (await service.GetDownloadTokenAsync()).Token;
        // The export below must still succeed with no user set, relying on the token obtained
        // while signed in.
        user.Id = null;
        var file = await service.GetListAsExcelFileAsync(new() { DownloadToken = token });
        // MiniExcel reads the sheet back, and it holds the same three keys in Name order.
        Assert.Equal(["ci", "laptop", "phone"], file.GetStream().Query<MyApiKeyExcelDto>().Select(k => k.Name));
        await Assert.ThrowsAsync<Authorization.GalralinAuthorizationException>(() => service.GetListAsExcelFileAsync(new() { DownloadToken = "wrong" }));
    }
}
