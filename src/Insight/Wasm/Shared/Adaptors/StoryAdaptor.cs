/*
 * Serves a grid with the stories of one StoryGroup that match the grid's search text, within a
 * last-two-months date range. The first read, or a read with changed search text, fetches all
 * matches, caches their total in count and pages locally. Later reads pass Skip and Take to the
 * service and reuse the cached total. Unlike the risk-company reads, there is no sorting step.
 */
using AutoMapper;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.DropDowns;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Services.Insight;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Authorization;

namespace DraveRa.Insight.Wasm.Shared.Adaptors;

[Authorize]
public class StoryAdaptor : DataAdaptor<IDataService>
{
    private int? count;

    [Parameter]
    [JsonIgnore]
    public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// Selects which stories are read; it is passed to GetStoryByGroup on every read.
    /// </summary>
    [Parameter]
    public DraveRa.Core.StoryGroup Group { get; set; }

    public override async Task<object> ReadAsync(DataManagerRequest request, string key = null)
    {
        string search = string.Empty;
        if (request.Search != null)
        {
            if (request.Search?.Count > 0)
                search = request.Search!.First().Key;
        }

        bool hasFilterChanged = !filters.Equals(search, StringComparison.InvariantCultureIgnoreCase) || !count.HasValue;

        // The date range comes from DateInterval.LastTwoMonths. Only the criteria's Text,
        // StartDate and EndDate reach the service.
        var criteria = new DraveRa.Core.SearchCriteria(search, DraveRa.Core.DateInterval.LastTwoMonths, null);

        var mapper = Service.Mapper;

        var result = await Service.GetStoryByGroup(
            Group,
            criteria.Text,
            criteria.Interval.StartDate,
            criteria.Interval.EndDate,
            hasFilterChanged ? null : request.Skip,
            hasFilterChanged ? null : request.Take);

        IEnumerable<Story> stories = mapper.Map<IEnumerable<Story>>(result);

        mapper = null;

        if (hasFilterChanged)
        {
            filters = search;
            count = stories.Count();
            // The unpaged result is cut to the requested page here.
            if (request.Take > 0)
                stories = stories.Skip(request.Skip).Take(request.Take);
        }

        // Outside the changed-filter branch the service has already returned one page, so the
        // stories go out as received, with the cached total.
        return request.RequiresCounts ? new DataResult() { Result = stories, Count = count!.Value } : stories;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<StoryAdaptor>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, ChildContent)));
        builder.CloseComponent();
    }

    private string filters = string.Empty;
}
