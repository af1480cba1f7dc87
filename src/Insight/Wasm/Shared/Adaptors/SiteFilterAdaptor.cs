/*
 * Filters an in-memory SiteFilter list supplied through the Items parameter, with no service call.
 * Read takes the first Where predicate's value as text and keeps items whose Name contains it,
 * ignoring case. It returns the whole filtered sequence without applying Skip or Take. The total
 * is cached in count for each filter text, and BuildRenderTree cascades the adaptor to its child
 * content.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Data;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Services.Insight;
using System.Text.Json.Serialization;
namespace DraveRa.Insight.Wasm.Shared.Adaptors;

[Authorize]
public class SiteFilterAdaptor : DataAdaptor<IDataService>
{
    private int? count;
    private string filters = string.Empty;

    [Parameter]
    [JsonIgnore]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public IEnumerable<SiteFilter> Items { get; set; } = Enumerable.Empty<SiteFilter>();

    public override object Read(DataManagerRequest request, string key = null)
    {
        string filter = string.Empty;
        if (request.Where != null)
        {
            if (request.Where?.Count > 0)
                filter = request.Where!.First().value?.ToString() ?? string.Empty;
        }

        // The count is taken on the first read and again whenever the filter text changes.
        bool hasFilterChanged = !filters.Equals(filter, StringComparison.OrdinalIgnoreCase) || !count.HasValue;

        // Blank text returns Items unchanged. The filtered sequence is a deferred LINQ query, so
        // it is re-evaluated against Items each time it is enumerated.
        IEnumerable<SiteFilter> result = !string.IsNullOrWhiteSpace(filter) ? Items.Where(v => v.Name.Contains(filter, StringComparison.OrdinalIgnoreCase)) : Items;

        if (hasFilterChanged)
        {
            filters = filter;
            count = result.Count();
        }  

        // count is non-null here because the first read always takes the hasFilterChanged branch.
        return request.RequiresCounts ? new DataResult() { Result = result, Count = count!.Value } : result;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<SiteFilterAdaptor>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, ChildContent)));
        builder.CloseComponent();
    }
}
