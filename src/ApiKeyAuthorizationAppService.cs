/*
 * Base class for this module's application services; it sets the localization resource and the
 * object-mapper context, so derived services use this module's strings and maps.
 */
using Ixtetor.Galralin.Application.Services;
using Ixtetor.Galralin.ApiKeyAuthorization.Localization;

namespace Ixtetor.Galralin.ApiKeyAuthorization;

/* Inherit your application services from this class.
 */
public abstract class ApiKeyAuthorizationAppService : ApplicationService
{
    protected ApiKeyAuthorizationAppService()
    {
        LocalizationResource = typeof(ApiKeyAuthorizationResource);
        ObjectMapperContext = typeof(ApiKeyAuthorizationApplicationModule);
    }
}
