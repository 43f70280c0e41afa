// Stands in for the Galralin framework.
using System.Linq.Expressions;

namespace AutoMapper;

public static class GalralinMappingExpressionExtensions
{
    public static IMappingExpression<TSource, TDestination> Ignore<TSource, TDestination>(this IMappingExpression<TSource, TDestination> mapping, Expression<Func<TDestination, object>> member) =>
        mapping.ForMember(member, options => options.Ignore());

    public static IMappingExpression<TSource, TDestination> IgnoreFullAuditedObjectProperties<TSource, TDestination>(this IMappingExpression<TSource, TDestination> mapping) => mapping;
}
