// Stands in for the Galralin framework.
using System.Reflection;
using Ixtetor.Galralin.Application.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Ixtetor.Galralin.Modularity;

public class DependsOnAttribute(params Type[] types) : Attribute
{
    public Type[] Types => types;
}

public class ServiceConfigurationContext(IServiceCollection services)
{
    public IServiceCollection Services => services;
}

public interface ITransientDependency;

public abstract class GalralinModule
{
    private ServiceConfigurationContext _context;

    public virtual void ConfigureServices(ServiceConfigurationContext context)
    {
    }

    protected void Configure<TOptions>(Action<TOptions> configure) where TOptions : class => _context.Services.Configure(configure);

    public static IServiceProvider CreateApplication<TModule>() where TModule : GalralinModule
    {
        var context = new ServiceConfigurationContext(new ServiceCollection());
        var started = new HashSet<Type>();
        void Start(Type type)
        {
            if (!started.Add(type)) return;
            foreach (var dependency in type.GetCustomAttribute<DependsOnAttribute>()?.Types ?? []) Start(dependency);
            var module = (GalralinModule)Activator.CreateInstance(type);
            module._context = context;
            module.ConfigureServices(context);
        }
        Start(typeof(TModule));
        foreach (var type in typeof(TModule).Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(ITransientDependency).IsAssignableFrom(t)))
        {
            foreach (var serviceType in type.GetInterfaces().Append(type))
            {
                context.Services.AddTransient(serviceType, provider =>
                {
                    var service = ActivatorUtilities.CreateInstance(provider, type);
                    if (service is ApplicationService applicationService) applicationService.ServiceProvider = provider;
                    return service;
                });
            }
        }
        return context.Services.BuildServiceProvider();
    }
}
