// Stands in for the Galralin framework.
using Ixtetor.Galralin.Caching;
using Ixtetor.Galralin.Domain.Repositories;
using Ixtetor.Galralin.Modularity;
using Ixtetor.Galralin.Users;
using Microsoft.Extensions.DependencyInjection;

namespace Ixtetor.Galralin.Application;

public class GalralinDddApplicationModule : GalralinModule
{
    public override void ConfigureServices(ServiceConfigurationContext context) => context.Services
        .AddSingleton<CurrentUser>()
        .AddSingleton(typeof(IRepository<,>), typeof(MemoryRepository<,>))
        .AddSingleton(typeof(IDistributedCache<,>), typeof(MemoryDistributedCache<,>));
}
