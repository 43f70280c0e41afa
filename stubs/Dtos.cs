// Stands in for the Galralin framework.
namespace Ixtetor.Galralin.Application.Dtos;

public class PagedAndSortedResultRequestDto
{
    public string Sorting { get; set; }
    public int SkipCount { get; set; }
    public int MaxResultCount { get; set; } = 10;
}

public class PagedResultDto<T>
{
    public long TotalCount { get; set; }
    public List<T> Items { get; set; }
}
