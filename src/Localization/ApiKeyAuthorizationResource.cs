/*
 * Declares an empty class with no members or behaviour.
 */
namespace Ixtetor.Galralin.ApiKeyAuthorization.Localization;

public class ApiKeyAuthorizationResource;
