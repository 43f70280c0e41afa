/*
 * Defines an API key entity with an optional tenant id and three DTOs that each extend the
 * previous one. The update DTO holds Name, the create DTO adds Key and the read DTO adds Id. A
 * generator produces random key strings.
 */
using System.Security.Cryptography;
using Ixtetor.Galralin.Domain.Repositories;
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.ApiKeyAuthorization.ApiKeys;

public class ApiKey : Entity<Guid>
{
    public Guid? TenantId { get; set; }
    public string Name { get; set; }
    public string Key { get; set; }
}

public class ApiKeyUpdateDto
{
    public string Name { get; set; }
}

public class ApiKeyCreateDto : ApiKeyUpdateDto
{
    public string Key { get; set; }
}

public class ApiKeyDto : ApiKeyCreateDto
{
    public Guid Id { get; set; }
}

public interface IApiKeysAppService;

public interface IApiKeyGenerator
{
    Task<string> GenerateAsync(Guid? userId, string name);
}

public class ApiKeyGenerator : IApiKeyGenerator, ITransientDependency
{
    /// <summary>
    /// Both arguments are ignored. 32 bytes from RandomNumberGenerator become 64 uppercase hex
    /// characters, the length the tests expect.
    /// </summary>
    public Task<string> GenerateAsync(Guid? userId, string name) => Task.FromResult(Convert.ToHexString(RandomNumberGenerator.GetBytes(32)));
}
