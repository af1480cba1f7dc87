/*
 * Supplies a Syncfusion data-bound component with one group's user filters for a contact, mapping
 * the service results into UserFilter models. ReadAsync keeps the last search key and the total
 * count in fields. When the key changes or no count is known yet, it fetches without paging,
 * records the count and cuts out the requested page itself; otherwise it asks the service for just
 * that page. BuildRenderTree cascades the adaptor to its child content.
 */
using System.Collections;
using System.Text.Json.Serialization;

using AutoMapper;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

using Syncfusion.Blazor;
using Syncfusion.Blazor.Data;

using DraveRa.Core;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Services.Insight;

using Models = DraveRa.Core.Models;

namespace DraveRa.Insight.Wasm.Shared.Adaptors;

[Authorize]
public class UserFilterAdaptor : DataAdaptor<IDataService>
{
    #region Overrides

    public override async Task<object> ReadAsync(DataManagerRequest request, string? key = null)
    {
        string contactId = string.Empty;

        if (request.Params?.Count > 0) contactId = request.Params.FirstOrDefault(v => v.Key == nameof(UserFilter.ContactId)).Value?.ToString() ?? string.Empty;

        string currentFilters = string.Empty;

        if (request.Search?.Count > 0) currentFilters = request.Search.First().Key;

        // On the first read count is null, so invokeApi is true. A later read with the same key,
        // compared ignoring case, reuses the stored count and lets the service do the paging.
        bool invokeApi = !filters.Equals(currentFilters, StringComparison.InvariantCultureIgnoreCase) || count is null;

        IMapper? mapper = Service.Mapper;

        // A refresh passes null for skip and take, which is why the result is counted and sliced
        // below.
        var data = await Service.GetUserFilterByGroup(contactId, Group, currentFilters, invokeApi ? null : request.Skip, invokeApi ? null : request.Take);

        var result = mapper!.Map<IEnumerable<Models.Insight.UserFilter>>(data);
        mapper = null;

        if (invokeApi)
        {
            filters = currentFilters;
            count = result.Count();
            // The unpaged result is cut to the requested page here.
            if (request.Take > 0)
                result = result.Skip(request.Skip).Take(request.Take);
        }

        if (request.Group is not null)
        {
            IEnumerable groupedResult = result.ToList();
            foreach (string group in request.Group)
            {
                // Each grouping field nests the previous result, so grouping by two fields yields
                // groups within groups.
                groupedResult = DataUtil.Group<Models.Insight.UserFilter>(
                    groupedResult,
                    group,
                    request.Aggregates,
                    0,
                    request.GroupByFormatter);
            }

            // Without RequiresCounts the grouped rows are returned alone.
            return request.RequiresCounts ? new DataResult { Result = groupedResult, Count = count.GetValueOrDefault() } : groupedResult;
        }

        return request.RequiresCounts ? new DataResult { Result = result, Count = count.GetValueOrDefault() } : result;
    }

    #endregion

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<UserFilterAdaptor>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)((childBuilder) => {
            childBuilder.AddContent(3, ChildContent);
        }
        ));
        builder.CloseComponent();
    }

    #region Fields

    /// <summary>
    /// The last search key and its total count, shared across reads on this adaptor instance.
    /// </summary>
    private string filters = string.Empty;
    private int? count;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the child content.
    /// </summary>   
    [JsonIgnore]
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Gets or sets the data group.
    /// </summary>
    [Parameter]
    public FilterGroup Group { get; set; }

    #endregion
}
