/*
 * Defines AutoMapper maps between API key entities and their DTOs, including an Excel export DTO
 * for per-user keys.
 */
using Ixtetor.Galralin.ApiKeyAuthorization.ApiKeys;
using AutoMapper;

namespace Ixtetor.Galralin.ApiKeyAuthorization;

public class ApiKeyAuthorizationApplicationAutoMapperProfile : Profile
{
    public ApiKeyAuthorizationApplicationAutoMapperProfile()
    {
        /* You can configure your AutoMapper mapping configuration here.
         * Alternatively, you can split your mapping configurations
         * into multiple profile classes for a better organization. */

        CreateMap<ApiKey, ApiKeyDto>();
        // The create and update maps ignore identity, audit, extra-property, concurrency and
        // tenant members, so client input never fills them.
        CreateMap<ApiKeyCreateDto, ApiKey>()
            .IgnoreFullAuditedObjectProperties()
            .Ignore(x => x.Id)
            .Ignore(x => x.ExtraProperties)
            .Ignore(x => x.ConcurrencyStamp)
            .Ignore(x => x.TenantId);
        // The update map also ignores Key, so mapping an update DTO onto an existing entity leaves
        // its key as it was.
        CreateMap<ApiKeyUpdateDto, ApiKey>()
            .IgnoreFullAuditedObjectProperties()
            .Ignore(x => x.Id)
            .Ignore(x => x.ExtraProperties)
            .Ignore(x => x.ConcurrencyStamp)
            .Ignore(x => x.Key)
            .Ignore(x => x.TenantId);

        CreateMap<Ixtetor.Galralin.ApiKeyAuthorization.MyApiKeys.MyApiKey, Ixtetor.Galralin.ApiKeyAuthorization.MyApiKeys.MyApiKeyDto>();
        CreateMap<Ixtetor.Galralin.ApiKeyAuthorization.MyApiKeys.MyApiKey, Ixtetor.Galralin.ApiKeyAuthorization.MyApiKeys.MyApiKeyExcelDto>();
    }
}
