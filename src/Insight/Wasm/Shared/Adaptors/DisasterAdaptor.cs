/*
 * Supplies a Syncfusion data manager with one combined list of current incidents and forecasts,
 * each mapped through its own model into Disaster rows. The list is sorted, given a placeholder
 * row when empty, and then padded with blank rows. On the first read only, the adaptor stores the
 * count and, if the page URL names an id, raises DisasterChanged with the matching row. The
 * adaptor also cascades itself to its child content.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Services.Insight;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Resources = DraveRa.Insight.Wasm.Resources;

namespace DraveRa.Insight.Wasm.Shared.Adaptors
{
    [Authorize]
    public class DisasterAdaptor : DataAdaptor<IDataService>
    {
        [Inject]
        NavigationManager Navigation { get; set; }

        [Parameter, JsonIgnore]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public EventCallback<Disaster> DisasterChanged { get; set; }

        /// <summary>
        /// Row count from the first read; later reads keep this count, and its null state marks the
        /// first read.
        /// </summary>
        private int? count;

        public override async Task<object> ReadAsync(DataManagerRequest request, string key = null)
        {
            var data = new List<Disaster>();

            var mapper = Service.Mapper;
            // Each source is mapped first to its own model and then to Disaster.
            var incidents = mapper.Map<IEnumerable<Disaster>>(mapper.Map<IEnumerable<Incident>>(await Service.GetIncidentCurrent()));

            var forecasts = mapper.Map<IEnumerable<Disaster>>(mapper.Map<IEnumerable<Forecast>>(await Service.GetForecastCurrent()));

            // Sorted by Group, then newest CreatedOn first within a group, then most TotalSites
            // first; Union drops rows that compare equal.
            data = incidents
                .Union(forecasts)
                .OrderBy(v => v.Group)
                .ThenByDescending(v => v.CreatedOn)
                .ThenByDescending(v => v.TotalSites)
                .ToList();

            // With no incidents or forecasts, a single incident-group row carrying the
            // no-disasters message is shown instead.
            if (!data.Any())
                data.Add(new()
                {
                    Id = "Unknown",
                    Group = Resources.Labels.GroupIncident.Value,
                    Title = Resources.Messages.NoDisasters.Value
                });

            if (data.Any())
            {
                var last = data.Last();
                // Appends one blank row for each existing row, each taking the last row's Group
                // and IsForecast, so 3 rows become 6, with the 3 new rows in the last group.
                data.AddRange(Enumerable.Range(0, data.Count).Select(v => new Disaster
                {
                    Group = last.Group,
                    IsForecast = last.IsForecast
                }));
            }

            if (!count.HasValue)
            {
                count = data.Count;

                // The id and f query values pick the row to announce; a blank id skips the event,
                // and an id with no matching row passes null.
                Navigation.TryGetQueryValue("id", out string id);
                Navigation.TryGetQueryValue("f", out bool isForecast);
                if (!string.IsNullOrWhiteSpace(id))
                    await DisasterChanged.InvokeAsync(data.FirstOrDefault(v => v.Id == id && v.IsForecast == isForecast));
            }

            // Skip and Take are not applied, so every row is returned on each read.
            return request.RequiresCounts
                ? new DataResult { Result = data, Count = count!.Value }
                : data;
        } //ReadAsync

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<DisasterAdaptor>>(0);
            builder.AddAttribute(1, nameof(CascadingValue<DisasterAdaptor>.Value), this);
            builder.AddAttribute(2, nameof(CascadingValue<DisasterAdaptor>.ChildContent), (RenderFragment)(content => content.AddContent(3, ChildContent)));
            builder.CloseComponent();
        } //BuildRenderTree

    } //DisasterAdaptor
} //DraveRa.Insight.Wasm.Shared.Adaptors
