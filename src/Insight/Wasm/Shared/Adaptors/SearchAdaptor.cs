/*
 * Feeds a lookup list by company name. ReadAsync takes the value of the first Where predicate as
 * search text, asks IDataService.GetCompany for matches and returns them as Id/Name list items
 * sorted by name. BuildRenderTree cascades the adaptor to its child content.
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
public class SearchAdaptor : DataAdaptor<IDataService>
{
    [Parameter]
    [JsonIgnore]
    public RenderFragment ChildContent { get; set; }

    public override async Task<object> ReadAsync(DataManagerRequest request, string key = null)
    {
        var items = Enumerable.Empty<ListItem>();

        string? searchBy = request.Where?.FirstOrDefault()?.value?.ToString();

        // Blank or missing search text returns an empty list without calling the service.
        if (!string.IsNullOrWhiteSpace(searchBy))
        {
            var companies = (await Service.GetCompany(searchBy));

            items = companies.Select(v => new ListItem { Key = v.Id, Value = v.Name }).OrderBy(v => v.Value);
        }

        // No paging is applied, so Count equals the full number of matches.
        return request.RequiresCounts ? new DataResult() { Result = items, Count = items.Count() } : items;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<SearchAdaptor>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, ChildContent)));
        builder.CloseComponent();
    }
}
