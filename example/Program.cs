/*
 * Builds the service provider from the application module and sets a random id on the current
 * user. It then creates an active API key named laptop and prints the generated key.
 */
#:project ../src/Ixtetor.Galralin.ApiKeyAuthorization.csproj
#:property PublishAot=false
using Ixtetor.Galralin.ApiKeyAuthorization;
using Ixtetor.Galralin.ApiKeyAuthorization.MyApiKeys;
using Ixtetor.Galralin.Modularity;
using Ixtetor.Galralin.Users;
using Microsoft.Extensions.DependencyInjection;

var services = GalralinModule.CreateApplication<ApiKeyAuthorizationApplicationModule>();
services.GetRequiredService<CurrentUser>().Id = Guid.NewGuid();
var myApiKey = await services.GetRequiredService<MyApiKeysAppService>().CreateAsync(new MyApiKeyCreateDto { Name = "laptop", Active = true });
Console.WriteLine(myApiKey.Key);
