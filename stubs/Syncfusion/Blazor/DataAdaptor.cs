// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Blazor.Data;

namespace Syncfusion.Blazor;

public static class ServiceCollectionExtensions
{
    /// <summary>The stand-in's components need no services of their own.</summary>
    public static IServiceCollection AddSyncfusionBlazor(this IServiceCollection services) => services;
}

public enum Adaptors { CustomAdaptor }

public enum Operator { Contains, StartsWith }

/// <summary>What a data-bound component asks its adaptor for.</summary>
public class DataManagerRequest
{
    public int Skip { get; set; }
    public int Take { get; set; }
    public bool RequiresCounts { get; set; }
    public List<SearchFilter>? Search { get; set; }
    public List<WhereFilter>? Where { get; set; }
    public List<Sort>? Sorted { get; set; }
    public IDictionary<string, object>? Params { get; set; }
    public List<string>? Group { get; set; }
    public List<Aggregate>? Aggregates { get; set; }
    public IDictionary<string, string>? GroupByFormatter { get; set; }
}

/// <summary>Base of SfDataManager; handed to the adaptor's write methods.</summary>
public abstract class DataManager : ComponentBase { }

internal interface IAdaptor
{
    Task<object?> ReadAsync(DataManagerRequest dataManagerRequest, string? key = null);
    Task<object> InsertAsync(DataManager dataManager, object value, string? key);
    Task<object> UpdateAsync(DataManager dataManager, object value, string? keyField, string? key);
    Task<object> RemoveAsync(DataManager dataManager, object value, string? keyField, string? key);
}

/// <summary>
/// A component placed inside SfDataManager; it registers with it, and the data-bound parent reads
/// and writes its rows through the overridden methods. Service is resolved from the services.
/// </summary>
public abstract class DataAdaptor<T> : ComponentBase, IAdaptor
{
    [Inject] protected T Service { get; set; } = default!;

    [CascadingParameter] internal SfDataManager? OwningManager { get; set; }

    protected override void OnInitialized()
    {
        if (OwningManager is not null) OwningManager.Instance = this;
    }

    public virtual object? Read(DataManagerRequest dataManagerRequest, string? key = null) => null;

    public virtual Task<object?> ReadAsync(DataManagerRequest dataManagerRequest, string? key = null) =>
        Task.FromResult(Read(dataManagerRequest, key));

    public virtual Task<object> InsertAsync(DataManager dataManager, object value, string? key) => Task.FromResult(value);

    public virtual Task<object> UpdateAsync(DataManager dataManager, object value, string? keyField, string? key) => Task.FromResult(value);

    public virtual Task<object> RemoveAsync(DataManager dataManager, object value, string? keyField, string? key) => Task.FromResult(value);
}
