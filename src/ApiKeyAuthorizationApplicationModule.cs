/*
 * Declares the module's dependencies and registers AutoMapper as its object mapper, loading the
 * maps defined in this module's assembly.
 */
using Ixtetor.Galralin.Application;
using Ixtetor.Galralin.AutoMapper;
using Ixtetor.Galralin.Modularity;
using Microsoft.Extensions.DependencyInjection;

namespace Ixtetor.Galralin.ApiKeyAuthorization;

[DependsOn(
    typeof(ApiKeyAuthorizationDomainModule),
    typeof(ApiKeyAuthorizationApplicationContractsModule),
    typeof(GalralinDddApplicationModule),
    typeof(GalralinAutoMapperModule)
)]
public class ApiKeyAuthorizationApplicationModule : GalralinModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAutoMapperObjectMapper<ApiKeyAuthorizationApplicationModule>();
        Configure<GalralinAutoMapperOptions>(options =>
        {
            // With validate set, AutoMapper checks the configuration, so a destination member that
            // is neither mapped nor ignored fails validation.
            options.AddMaps<ApiKeyAuthorizationApplicationModule>(validate: true);
        });
    }
}
