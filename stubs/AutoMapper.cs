// Stands in for the Galralin framework.
using AutoMapper;
using Ixtetor.Galralin.Modularity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Ixtetor.Galralin.AutoMapper;

public class GalralinAutoMapperModule : GalralinModule;

public class GalralinAutoMapperOptions
{
    public IMapper Mapper { get; private set; }

    public void AddMaps<TModule>(bool validate)
    {
        var configuration = new MapperConfiguration(c => c.AddMaps(typeof(TModule).Assembly));
        if (validate) configuration.AssertConfigurationIsValid();
        Mapper = configuration.CreateMapper();
    }
}

public static class GalralinAutoMapperServiceCollectionExtensions
{
    public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services) =>
        services.AddSingleton(provider => provider.GetRequiredService<IOptions<GalralinAutoMapperOptions>>().Value.Mapper);
}
