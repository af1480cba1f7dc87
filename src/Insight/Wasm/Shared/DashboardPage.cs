/*
 * A base Blazor page for dashboards. On initialization it resolves the current dashboard through
 * ViewService and resets ViewService's header, search and view-toggle settings. After the first
 * render it logs the visit. Derived pages override RetrieveMetrics, which OnCategoryChanged calls
 * after changing a metric's category. The helpers GetMeasures, RetrieveMeasure, RetrieveTrend and
 * RetrieveRating load measure values and write them onto Metric fields for the markup. Separate
 * overloads of OnExportStarted handle exports from charts, gauges and grids.
 */
using Microsoft.AspNetCore.Components;
using DraveRa.Core;
using DraveRa.Core.Models;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Services.Insight;
using DraveRa.Core.Utility;
using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.CircularGauge;
using Syncfusion.Blazor.Grids;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DraveRa.Insight.Wasm.Shared
{
    public class DashboardPage : BasePage
    {
        #region properties

        [Inject]
        protected IViewService ViewService { get; set; }

        /// <summary>
        /// Starts as an empty instance so the field is never null before OnInitialized replaces it
        /// with the result of GetDashboard.
        /// </summary>
        protected Dashboard dashboard = new();

        #endregion

        #region override
        protected override void OnInitialized()
        {
            dashboard = GetDashboard();

            // Clears the back route, header, search, view toggle, reports and recommendations on
            // ViewService so settings left by a previously shown page do not carry over.
            ViewService.BackRoute = null;
            ViewService.PageHeader = null;

            ViewService.IsNoFeature = false;
            ViewService.SearchPlaceholder = null;

            ViewService.IsViewToggle = false;
            ViewService.ViewChanged = default;
            ViewService.Reports = Enumerable.Empty<Report>();
            ViewService.Recommendations = Enumerable.Empty<ListItem>();


        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Runs only on the first render, so re-renders of the same page instance do not insert
            // more log rows.
            if (firstRender)
                await DataService.InsertDashboardLog(dashboard.Id, Id);
        }

        protected async Task OnExportStarted(Metric metric, SfChart chart)
        {
            Syncfusion.Blazor.Charts.ExportType exportType;
            // The parse ignores case, and its result is not checked, so a FileFormat that does not
            // parse leaves exportType at the enum's default value.
            Enum.TryParse<Syncfusion.Blazor.Charts.ExportType>(metric.FileFormat, true, out exportType);
            // A null chart awaits a completed task, so the call does nothing.
            await (chart?.ExportAsync(exportType, metric.FileName) ?? Task.CompletedTask);
        }
        protected async Task OnExportStarted(Metric metric, SfAccumulationChart chart)
        {
            Syncfusion.Blazor.Charts.ExportType exportType;
            Enum.TryParse<Syncfusion.Blazor.Charts.ExportType>(metric.FileFormat, true, out exportType);
            // Unlike the other chart overload, this one uses the metric's Title as the export file
            // name instead of FileName.
            await (chart?.ExportAsync(exportType, metric.Title) ?? Task.CompletedTask);
        }
        protected async Task OnExportStarted(Metric metric, SfCircularGauge gauge)
        {
            Syncfusion.Blazor.CircularGauge.ExportType exportType;
            Enum.TryParse(metric.FileFormat, true, out exportType);
            await (gauge?.ExportAsync(exportType, metric.FileName) ?? Task.CompletedTask);
        }
        protected async Task OnExportStarted<T>(Metric metric, SfGrid<T> table)
        {
            // Excel wins when both exports are allowed, and when neither is allowed nothing
            // happens. The file name is FileName plus the lowercased FileFormat, so "Sales" and
            // "XLSX" give "Sales.xlsx".
            if (table?.AllowExcelExport ?? false)
                await (table?.ExportToExcelAsync(new ExcelExportProperties { FileName = $"{metric.FileName}.{metric.FileFormat.ToLower()}" }) ?? Task.CompletedTask);
            else if (table?.AllowPdfExport ?? false)
                await (table?.ExportToPdfAsync(new PdfExportProperties { FileName = $"{metric.FileName}.{metric.FileFormat.ToLower()}" }) ?? Task.CompletedTask);
        }
        protected async Task OnCategoryChanged(Metric metric, string value)
        {
            // A blank selection is ignored, which keeps the current category and avoids a reload.
            if (string.IsNullOrWhiteSpace(value))
                return;

            metric.SelectedCategory = value;
            await RetrieveMetrics(metric);
        }
        protected void OnViewChanged(Metric metric, bool toggle)
        {
            // Only switches which view the markup shows; no data is fetched again.
            metric.IsPrimaryView = toggle;
        }
        protected async Task OnSegmentClick(Metric metric, MetricToolbar tools, int index)
        {
            // The index must fall within metric.Values, otherwise ElementAt throws.
            MeasureValue value = metric.Values.ElementAt(index);

            List<string> titles = new();
            List<RenderNameValue> data = new();

            // Each configured drilldown adds its group name to the title and a name/value pair to
            // the data. If only Group1Drilldown is set and the segment's Group1Name is "North",
            // the title becomes "(North)" with one pair.
            if (!string.IsNullOrWhiteSpace(metric.Group1Drilldown))
            {
                titles.Add(value.Group1Name);
                data.Add(new RenderNameValue { Name = metric.Group1Drilldown, Value = value.Group1Value.ToString() });
            }

            if (!string.IsNullOrWhiteSpace(metric.Group2Drilldown))
            {
                titles.Add(value.Group2Name);
                data.Add(new RenderNameValue { Name = metric.Group2Drilldown, Value = value.Group2Value.ToString() });
            }

            if (data.Any())
                await (tools?.OnDrillDown($"({string.Join(CharacterSet.SPACE.Value, titles)})", data) ?? Task.CompletedTask);
        }
        #endregion

        #region metric operations
        protected Dashboard GetDashboard(string dashboardId = null)
        {
            bool hasId = !string.IsNullOrWhiteSpace(Id);

            // Without an explicit id, the id is taken from the navigation path with leading and
            // trailing slashes trimmed. hasId is passed both here and to the lookup.
            if (string.IsNullOrWhiteSpace(dashboardId))
                dashboardId = Navigation.GetPath(hasId).Trim("/".ToCharArray());

            return ViewService.GetDashboard(dashboardId, hasId, PageContext.UserProfile);
        }
        protected bool GetMeasures(Dashboard dashboard, Metric metric, out IEnumerable<Measure> measures)
        {
            // A null metric gathers measures from every metric. Each metric contributes only the
            // measures whose category code matches its own SelectedCategory, and Distinct drops
            // repeats.
            measures = (from v in dashboard.Metrics where metric == null || v.Id == metric.Id
                        from m in v.Measures where m.Category.Code == v.SelectedCategory
                        select m).Distinct().ToArray();

            return measures.Any();
        }
        protected virtual async Task RetrieveMetrics(Metric metric = null)
        {
            // The default does nothing and completes at once; derived pages override it to load
            // their data.
            await Task.FromResult(0);
        }
        protected async Task<IEnumerable<MeasureValue>> RetrieveMeasure(Metric metric, Measure measure, Company company = null)
        {
            // Measures with an Order outside 1 to 3 yield an empty result without calling the data
            // service.
            if (measure == null || measure.Order < 1 || measure.Order > 3)
                return Enumerable.Empty<MeasureValue>();

            // Sets the export file name from the category and the optional company excerpt before
            // the data is fetched.
            metric.SetFileName(measure.Category, company?.NameExcerpt);

            var mapper = DataService.Mapper;
            var datas = await DataService.GetMeasureValue(measure.Id, metric.RiskId, company?.Id, measure.IsGrouped, metric.IsStacked, metric.IsLabeled, metric.IsCounted);
            // A null group filter matches every value, and a set filter keeps only equal group
            // values. The results are sorted by Group1Value in ascending order.
            return mapper.Map<IEnumerable<MeasureValue>>(datas).Where(v => (measure.Group1Filter == null || v.Group1Value == measure.Group1Filter.GetValueOrDefault()) && (measure.Group2Filter == null || v.Group2Value == measure.Group2Filter.GetValueOrDefault())).OrderBy(v => v.Group1Value);
        }
        protected async Task RetrieveTrend(Metric metric, Measure measure)
        {
            var values = (await RetrieveMeasure(
                metric,
                measure
            )).ToList();

            if (values.Any())
            {
                //var data primary view
                var values1 = values.Where(v => v.Group2Value == 1).ToList();
                var values2 = values.Where(v => v.Group2Value == 2).ToList();
                var values3 = values.Where(v => v.Group2Value == 3).ToList();

                //var data card view
                int lastGroup = values1.LastOrDefault()?.Group1Value ?? 0;
                // Passes the last values of the three series as a total, the sum of series 2 and
                // 3, and series 1 alone. Last values of 10, 4 and 6 give 20, 10 and 10, plus the
                // category label when a Group1 filter is set.
                metric.NoteRegular = metric.NoteRegularFormat.TryFormat(
                    (values1.LastOrDefault()?.Value1 ?? 0) + (values2.LastOrDefault()?.Value1 ?? 0) + (values3.LastOrDefault()?.Value1 ?? 0),
                    (values2.LastOrDefault()?.Value1 ?? 0) + (values3.LastOrDefault()?.Value1 ?? 0),
                    values1.LastOrDefault()?.Value1 ?? 0,
                    measure?.Group1Filter != null ? measure?.Category.Label : string.Empty
                );
                // The card view shows only the entries of that last group whose Group2Value is not
                // negative.
                metric.Values = values.Where(v => v.Group1Value == lastGroup && v.Group2Value > -1).ToList();
                metric.Values1 = values1;
                metric.Values2 = values2;
                metric.Values3 = values3;
            }
        }
        protected async Task RetrieveRating(Metric metric)
        {
            var mapper = DataService.Mapper;
            // Requires metric.Values to be non-empty, since First throws otherwise; the first
            // value's Group2Value serves as the risk key.
            var datas = await DataService.GetRisk(metric.Values.First().Group2Value.ToString());
            var risk = mapper.Map<IEnumerable<Risk>>(datas)?.FirstOrDefault();

            // Only risks with exactly 3 or 5 ratings fill the rating fields; any other count
            // leaves them unchanged. A missing rank becomes an empty rating colored from its
            // default Rank.
            metric.TotalRatings = risk?.Ratings.Count() ?? 0;
            if (metric.TotalRatings == 3)
            {
                metric.Rating1 = risk?.Ratings.FirstOrDefault(v => v.Rank == 1) ?? new();
                metric.Rating1.Color = Metrics.GetRankColor(metric.Rating1.Rank, metric.Palette);

                metric.Rating2 = risk?.Ratings.FirstOrDefault(v => v.Rank == 2) ?? new();
                metric.Rating2.Color = Metrics.GetRankColor(metric.Rating2.Rank, metric.Palette);

                metric.Rating3 = risk?.Ratings.FirstOrDefault(v => v.Rank == 3) ?? new();
                metric.Rating3.Color = Metrics.GetRankColor(metric.Rating3.Rank, metric.Palette);
            }
            else if (metric.TotalRatings == 5)
            {
                // The five-rating case switches to the maturity palette before coloring, while the
                // three-rating case keeps the metric's current palette.
                metric.Palette = Resources.Palette.Maturity(Resources.Palette.Primary);
                metric.Rating1 = risk?.Ratings.FirstOrDefault(v => v.Rank == 1) ?? new();
                metric.Rating1.Color = Metrics.GetRankColor(metric.Rating1.Rank, metric.Palette);

                metric.Rating2 = risk?.Ratings.FirstOrDefault(v => v.Rank == 2) ?? new();
                metric.Rating2.Color = Metrics.GetRankColor(metric.Rating2.Rank, metric.Palette);

                metric.Rating3 = risk?.Ratings.FirstOrDefault(v => v.Rank == 3) ?? new();
                metric.Rating3.Color = Metrics.GetRankColor(metric.Rating3.Rank, metric.Palette);

                metric.Rating4 = risk?.Ratings.FirstOrDefault(v => v.Rank == 4) ?? new();
                metric.Rating4.Color = Metrics.GetRankColor(metric.Rating4.Rank, metric.Palette);

                metric.Rating5 = risk?.Ratings.FirstOrDefault(v => v.Rank == 5) ?? new();
                metric.Rating5.Color = Metrics.GetRankColor(metric.Rating5.Rank, metric.Palette);
            }
        }
        #endregion
    }
}
