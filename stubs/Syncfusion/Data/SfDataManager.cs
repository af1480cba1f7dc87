// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
using System.Collections;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Data;

/// <summary>A data-bound component (grid, list, drop-down) that a child SfDataManager serves.</summary>
internal interface IDataOwner
{
    void Register(SfDataManager dataManager);
    Task ReloadAsync(Query? query);
}

/// <summary>Holds the adaptor placed inside it and lets the data-bound parent call it.</summary>
public class SfDataManager : DataManager
{
    [Parameter] public Adaptors Adaptor { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    [CascadingParameter] internal IDataOwner? Owner { get; set; }

    internal IAdaptor? Instance { get; set; }

    protected override void OnInitialized() => Owner?.Register(this);

    /// <summary>Has the parent read its rows again, with the query's parameters.</summary>
    public Task ExecuteQueryAsync<T>(Query query) => Owner?.ReloadAsync(query) ?? Task.CompletedTask;

    internal async Task<(List<object> Items, int Count)> ReadAsync(DataManagerRequest request) =>
        DataUtil.Unpack(Instance is null ? null : await Instance.ReadAsync(request));

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<SfDataManager>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "IsFixed", true);
        builder.AddAttribute(3, "ChildContent", ChildContent);
        builder.CloseComponent();
    }
}

public class Query
{
    internal Dictionary<string, object> Params { get; } = new();

    public Query AddParams(string key, object value)
    {
        Params[key] = value;
        return this;
    }
}

public class DataResult
{
    public IEnumerable? Result { get; set; }
    public int Count { get; set; }
}

public class SearchFilter
{
    public string Key { get; set; } = string.Empty;
}

public class WhereFilter
{
    public string? Field { get; set; }
    public string? Operator { get; set; }
    public object? value { get; set; }
}

public class Sort
{
    public string? Name { get; set; }
    public string? Direction { get; set; }
}

public class Aggregate { }

/// <summary>One group made by DataUtil.Group: its key and its rows or inner groups.</summary>
internal sealed record Grouping(object? Key, string Field, List<object> Items)
{
    public int Count => Items.Sum(i => i is Grouping g ? g.Count : 1);
}

public static class DataOperations
{
    public static IEnumerable<T> PerformSorting<T>(IEnumerable<T> dataSource, List<Sort> sortedColumns)
    {
        IOrderedEnumerable<T>? sorted = null;
        foreach (var sort in sortedColumns)
        {
            Func<T, object?> key = row => DataUtil.GetValue(row, sort.Name);
            var descending = string.Equals(sort.Direction, "Descending", StringComparison.OrdinalIgnoreCase);
            sorted = sorted is null
                ? descending ? dataSource.OrderByDescending(key, Comparer<object?>.Default) : dataSource.OrderBy(key, Comparer<object?>.Default)
                : descending ? sorted.ThenByDescending(key, Comparer<object?>.Default) : sorted.ThenBy(key, Comparer<object?>.Default);
        }
        return sorted ?? dataSource;
    }
}

public static class DataUtil
{
    /// <summary>
    /// Groups the rows by the field, ordered by key. Already grouped input is grouped again inside
    /// each group, so repeated calls nest.
    /// </summary>
    public static IEnumerable Group<T>(IEnumerable jsonData, string field, List<Aggregate>? aggregates, int level, IDictionary<string, string>? format)
    {
        var items = jsonData.Cast<object>().ToList();
        if (items.Count > 0 && items.All(i => i is Grouping))
            return items.Cast<Grouping>()
                .Select(g => g with { Items = Group<T>(g.Items, field, aggregates, level + 1, format).Cast<object>().ToList() })
                .ToList();
        return items.GroupBy(i => GetValue(i, field))
            .OrderBy(g => g.Key, Comparer<object?>.Default)
            .Select(g => new Grouping(g.Key, field, g.ToList()))
            .ToList();
    }

    internal static object? GetValue(object? item, string? field) =>
        item is null || field is null ? null : item.GetType().GetProperty(field)?.GetValue(item);

    /// <summary>An adaptor returns either a DataResult or the bare rows.</summary>
    internal static (List<object> Items, int Count) Unpack(object? result)
    {
        if (result is DataResult data) return (data.Result?.Cast<object>().ToList() ?? new(), data.Count);
        var items = (result as IEnumerable)?.Cast<object>().ToList() ?? new();
        return (items, items.Count);
    }
}
