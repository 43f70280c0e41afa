/*
 * Declares two module classes that add no services and no dependencies.
 */
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.ApiKeyAuthorization;

public class ApiKeyAuthorizationDomainModule : GalralinModule;

public class ApiKeyAuthorizationApplicationContractsModule : GalralinModule;
