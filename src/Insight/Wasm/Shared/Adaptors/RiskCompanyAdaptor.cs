/*
 * Serves a Syncfusion grid with risk-company rows, fetched through IDataService by search text and
 * mapped with the service's AutoMapper instance. The first read, and any read whose search text
 * changes, fetches every matching row, caches the total in count and cuts the page locally. Later
 * reads with the same text ask the service for just the requested page and reuse the cached total.
 * Sorted reads also take the unpaged path and sort before paging. BuildRenderTree cascades the
 * adaptor to its child content.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.DropDowns;
using DraveRa.Core.Models.Insight;
using System.Text.Json.Serialization;
using DraveRa.Core.DataTransfers;
using DraveRa.Core.Services.Insight;

namespace DraveRa.Insight.Wasm.Shared.Adaptors;

[Authorize]
public class RiskCompanyAdaptor : DataAdaptor<IDataService>
{
    private int? count;

    [Parameter]
    [JsonIgnore]
    public RenderFragment ChildContent { get; set; }

    public override async Task<object> ReadAsync(DataManagerRequest request, string key = null)
    {
        string search = string.Empty;
        if (request.Search != null)
        {
            if (request.Search?.Count > 0)
                search = request.Search!.First().Key;
        }

        // Example: the first read asks for Skip 20, Take 10 and the service returns 57 rows. count
        // becomes 57 and rows 21 to 30 are returned. The next read with Skip 30 and the same text
        // passes 30 and 10 to the service and keeps 57.
        bool hasFilterChanged = !filters.Equals(search, StringComparison.InvariantCultureIgnoreCase) || !count.HasValue;
        // Sorting needs every row too, so a sorted read is also unpaged.
        bool isSorted = (request.Sorted?.Count ?? 0) > 0;

        var mapper = Service.Mapper;

        var result = await Service.GetRiskCompany(search, hasFilterChanged || isSorted ? null : request.Skip, hasFilterChanged || isSorted ? null : request.Take);

        IEnumerable<DraveRa.Core.Models.Insight.RiskCompany> companies = mapper.Map<IEnumerable<DraveRa.Core.Models.Insight.RiskCompany>>(result);

        mapper = null;

        if (hasFilterChanged)
        {
            filters = search;
            count = companies.Count();
        }

        // Sorting applies to the unpaged result, so it orders rows across all pages.
        if (isSorted)
        {
            companies = DataOperations.PerformSorting(companies, request.Sorted!);
        }

        // An unpaged result is cut to the requested page here.
        if ((hasFilterChanged || isSorted) && request.Take > 0)
        {
            companies = companies.Skip(request.Skip).Take(request.Take);
        }
        return request.RequiresCounts ? new DataResult() { Result = companies, Count = count!.Value } : companies;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<RiskCompanyAdaptor>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, ChildContent)));
        builder.CloseComponent();
    }

    private string filters = string.Empty;
}
