/*
 * Blazor dashboard page that shows the prevent summary of charts, trends, an outage breakdown and
 * a multi-risk grid. On start it binds six metrics from the dashboard by id and sets the shared
 * view service according to whether the user counts as a vendor. It then loads reports, fetches
 * metric data and filters recommendations. It listens for view-service property changes and
 * re-renders only when the primary-view flag changes; Dispose removes that handler. Clicking a
 * grid row records the back route and opens that company's detail page, and search text is passed
 * on to the grid.
 */
using System.ComponentModel;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;

using DraveRa.Core.Models.Insight;
using DraveRa.Core.Services.Insight;
using DraveRa.Core.Utility;
using DraveRa.Insight.Wasm.Shared;
using DraveRa.Insight.Wasm.Shared.Layouts;

namespace DraveRa.Insight.Wasm.Pages.User;

[Authorize, Layout(typeof(DashboardLayout)), Route("/prevent")]
public partial class PreventSummary : DashboardPage, IDisposable
{
    private MetricToolbar sharingTools = null!;
    private MetricToolbar completionTools = null!;
    private MetricToolbar ratingTools = null!;
    private MetricToolbar mitigationTools = null!;

    private SfAccumulationChart sharingAccm = null!;
    private SfAccumulationChart completionAccm = null!;
    private SfAccumulationChart ratingAccm = null!;
    private SfAccumulationChart mitigationAccm = null!;

    private SfChart sharingTrend = null!;
    private SfChart ratingTrend = null!;
    private SfChart mitigationTrend = null!;
    private SfChart outageChart = null!;

    private SfGrid<RiskCompany> multiriskTable = null!;

    /// <summary>
    /// These start as empty objects so there is a non-null value before OnInitializedAsync replaces
    /// them with the dashboard's own metric entries.
    /// </summary>
    private Metric sharingMetric = new();
    private Metric completionMetric = new();
    private Metric ratingMetric = new();
    private Metric mitigationMetric = new();
    private Metric outageMetric = new();
    private Metric multiriskMetric = new();

    #region Component Events

    protected override async Task OnInitializedAsync()
    {
        OnInitialized();

        // First throws if the dashboard has no metric with one of these ids, so all six must
        // exist.
        sharingMetric = dashboard.Metrics.First(v => v.Id == "sharing");
        completionMetric = dashboard.Metrics.First(v => v.Id == "assessment");
        ratingMetric = dashboard.Metrics.First(v => v.Id == "rating");
        mitigationMetric = dashboard.Metrics.First(v => v.Id == "mitigation");
        outageMetric = dashboard.Metrics.First(v => v.Id == "outage");
        multiriskMetric = dashboard.Metrics.First(v => v.Id == "multirisk");

        // A missing PageContext counts as a vendor. Vendors are forced off the primary view and
        // get no view toggle.
        var isVendor = PageContext?.UserProfile.IsMember ?? true;
        if (isVendor)
        {
            ViewService.IsPrimaryView = false;
        }
        ViewService.IsViewToggle = !isVendor;

        ViewService.SearchPlaceholder = dashboard.SearchPlaceholder;
        ViewService.Reports = await RetrieveReports(dashboard.ReportCategory);

        // The handler is attached only after the view flags above are set, so those assignments do
        // not trigger a re-render.
        ViewService.PropertyChanged += OnViewChanged;

        await RetrieveMetrics();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            ViewService.PropertyChanged -= OnViewChanged;
        }
    }

    #endregion

    #region Event Handlers

    private void OnRowBound(RowDataBoundEventArgs<RiskCompany> args)
    {
        // Only valid rows get the action class, which marks them as clickable.
        if (args.Data.IsValid)
        {
            args.Row.AddClass("action");
        }
    }

    private void OnRecordClicked(RecordClickEventArgs<RiskCompany> args)
    {
        // The current path is saved so the detail page can return here, and its search placeholder
        // shows the chosen company's name.
        ViewService.BackRoute = Navigation.GetPath();
        ViewService.SearchPlaceholder = args.RowData.Name;

        Navigation.NavigateTo($"prevent/{args.RowData.Id}");
    }

    private async Task OnSearchChanged(ChangedEventArgs args)
    {
        // When the grid reference is null, the search does nothing.
        await (multiriskTable?.SearchAsync(args.Value) ?? Task.CompletedTask);
    }

    private void OnViewChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (nameof(IViewService.IsPrimaryView).Equals(e.PropertyName))
        {
            StateHasChanged();
        }
    }
    #endregion

    #region Overrides

    /// <summary>
    /// Maps a count to a width: up to 3 gives 12, 4 to 6 gives 22, and more gives 26. For example,
    /// 5 gives 22, and zero or a negative count gives 12.
    /// </summary>
    private int CalcGridWidth(int value)
    {
        if (value <= 3)
        {
            return 12;
        }
        else if (value <= 6)
        {
            return 22;
        }
        else
        {
            return 26;
        }
    }

    /// <summary>
    /// A null metric means a full refresh that also rebuilds the outage chart. If GetMeasures
    /// fails, nothing changes, including recommendations. Recommendations are kept only when their
    /// category matches a sharing, completion or mitigation value whose Value1 is positive.
    /// </summary>
    protected override async Task RetrieveMetrics(Metric metric = null!)
    {
        if (!GetMeasures(dashboard, metric, out var measures)) return;

        await RetrieveTrend(sharingMetric, measures.GetMeasure(sharingMetric));
        await RetrieveTrend(completionMetric, measures.GetMeasure(completionMetric));
        await RetrieveTrend(ratingMetric, measures.GetMeasure(ratingMetric));
        await RetrieveTrend(mitigationMetric, measures.GetMeasure(mitigationMetric));

        if (metric is null)
        {
            var outageList = (await RetrieveMeasure(outageMetric, measures.GetMeasure(outageMetric))).ToList();

            if (outageList.Any())
            {
                // Group1Value -1 holds the assessed total, 0 the disruption count and 1 the
                // disrupted parts. A missing row counts as 0.
                var assessedParts = (decimal)(outageList.FirstOrDefault(v => v.Group1Value == -1)?.Value1 ?? 0);
                var totalDisruptions = (decimal)(outageList.FirstOrDefault(v => v.Group1Value == 0)?.Value1 ?? 0);
                // Example: 200 assessed, 50 disruptions and 30 disrupted parts give toDate 0.75
                // and noGaps 0.85. With no assessed parts, both ratios are 0 to avoid dividing by
                // zero.
                var disruptedParts = (decimal)(outageList.FirstOrDefault(v => v.Group1Value == 1)?.Value1 ?? 0);

                // share of assessed parts without a disruption
                var toDate = assessedParts != 0 ? (assessedParts - totalDisruptions) / assessedParts : 0;

                // share of assessed parts without gaps
                var noGaps = assessedParts != 0 ? (assessedParts - disruptedParts) / assessedParts : 0;

                outageMetric.NoteRegular = outageMetric.NoteRegularFormat;

                // get values for chart except category of "all"
                outageMetric.Values = outageList.Where(v => v.Group1Value >= 0).Select(v =>
                {
                    // The rows are changed in place so that their label and ratio show the
                    // computed share; the -1 row has already been left out of the chart.
                    if (v.Group1Value == 0)
                    {
                        v.Group2Name = Strings.TryFormat(Resources.Labels.DisruptionsCutToDate.Value, toDate);
                        v.Ratio = toDate;
                    }
                    else if (v.Group1Value == 1)
                    {
                        v.Group2Name = Strings.TryFormat(Resources.Labels.DisruptionsCutNoGaps.Value, noGaps);
                        v.Ratio = noGaps;
                    }
                    return v;
                }).ToList();
            }
        }

        // filter and populate recommendations
        ViewService.Recommendations = dashboard.Recommendations
            .Where(r => sharingMetric.Values.Any(v => v.Value1 > 0 && v.Group2Name == r.Category) ||
                completionMetric.Values.Any(v => v.Value1 > 0 && v.Group2Name == r.Category) ||
                mitigationMetric.Values.Any(v => v.Value1 > 0 && v.Group2Name == r.Category)
            )
            .ToArray();
    }
    #endregion
}
