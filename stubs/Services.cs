// Stands in for the Galralin framework.
using AutoMapper;
using Ixtetor.Galralin.Domain.Repositories;
using Ixtetor.Galralin.Modularity;
using Ixtetor.Galralin.Users;
using Microsoft.Extensions.DependencyInjection;

namespace Ixtetor.Galralin.Application.Services;

public abstract class ApplicationService : ITransientDependency
{
    public IServiceProvider ServiceProvider { get; set; }
    protected Type LocalizationResource { get; set; }
    protected Type ObjectMapperContext { get; set; }
    protected IMapper ObjectMapper => ServiceProvider.GetRequiredService<IMapper>();
    protected CurrentUser CurrentUser => ServiceProvider.GetRequiredService<CurrentUser>();
}

public abstract class CrudAppService<TEntity, TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput>(IRepository<TEntity, TKey> repository) : ApplicationService
    where TEntity : Entity<TKey>
{
    protected IRepository<TEntity, TKey> Repository => repository;
    protected string GetPolicyName { get; set; }
    protected string GetListPolicyName { get; set; }
    protected string CreatePolicyName { get; set; }
    protected string UpdatePolicyName { get; set; }
    protected string DeletePolicyName { get; set; }

    public virtual async Task<TEntityDto> CreateAsync(TCreateInput input)
    {
        var entity = ObjectMapper.Map<TCreateInput, TEntity>(input);
        entity.Id = (TKey)(object)Guid.NewGuid();
        return ObjectMapper.Map<TEntity, TEntityDto>(await Repository.InsertAsync(entity));
    }

    public virtual async Task<TEntityDto> UpdateAsync(TKey id, TUpdateInput input) => ObjectMapper.Map<TEntity, TEntityDto>(ObjectMapper.Map(input, await Repository.GetAsync(id)));

    public virtual Task DeleteAsync(TKey id) => Repository.DeleteAsync(id);
}
