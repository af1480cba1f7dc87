/*
 * Builds an authorized dashboard page for disaster response. It shows a disaster list, a map and
 * two charts for the impacted and responded metrics, with all markup produced in code through
 * RenderTreeBuilder. Initialization picks four metrics by id from the page's dashboard definition
 * and wires the shared ViewService. Every parameter update re-reads the feature flag and reloads
 * metric values. Rendering shows a message box when the feature is unavailable; otherwise it shows
 * either a four-panel layout or a map-only layout, chosen by mapMetric.IsPrimaryView. References
 * to the list, map and charts are captured while rendering, and the handlers use them to refresh
 * the list, move the map and export the charts.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.Cards;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Layouts;
using Syncfusion.Blazor.Lists;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.CircularGauge;
using Syncfusion.Blazor.Sparkline;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using DraveRa.Insight.Wasm.Shared;
using DraveRa.Insight.Wasm.Shared.Layouts;
using DraveRa.Insight.Wasm.Shared.Adaptors;
using DraveRa.Core.Models.Insight;
using SiteFilter = DraveRa.Core.DataTransfers.SiteFilter;
using DraveRa.Core.Services.Insight;
using DraveRa.Core.Utility;
using Charts = Syncfusion.Blazor.Charts;

namespace DraveRa.Insight.Wasm.Pages.User
{
    /// <summary>
    /// All content comes from BuildRenderTree below, so authorization, layout and route are
    /// declared as attributes on the class itself.
    /// </summary>
    [Authorize]
    [Layout(typeof(DashboardLayout))]
    [Route("/respond")]
    public class RespondSummary : DashboardPage
    {
        /// <summary>
        /// These are filled by AddComponentReferenceCapture during rendering and stay null until
        /// the matching component has rendered, which is why the handlers below check for null
        /// before using them.
        /// </summary>
        private SfListView<Disaster> disastersList;
        private SfChart impactedChart;
        private SfChart respondedChart;
        private MapWidget mapWidget;

        #region Page methods

        /// <summary>
        /// Reads the metrics before the first await, so the metric fields are replaced before
        /// rendering can run during the report lookup.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            base.OnInitialized();

            // First throws InvalidOperationException when no metric has the id, so the dashboard
            // must define "disasters", "impacted", "responded" and "map".
            disastersMetric = dashboard.Metrics.First(v => v.Id == "disasters");
            impactedMetric = dashboard.Metrics.First(v => v.Id == "impacted");
            respondedMetric = dashboard.Metrics.First(v => v.Id == "responded");

            mapMetric = dashboard.Metrics.First(v => v.Id == "map");
            // Keeps only defined measures and sorts them by title. RetrieveMetrics fills Values1,
            // Values2 and Values3 from the first three in this order, so sorting decides which
            // category lands in which slot: defined measures titled "Zones" and "Assets" become
            // slot 1 = Assets and slot 2 = Zones.
            mapMetric.Measures = mapMetric.Measures.Where(m => m.IsDefined).OrderBy(m => m.Title).ToArray();

            ViewService.SearchPlaceholder = dashboard.SearchPlaceholder;
            ViewService.ViewChanged = new EventCallbackFactory().Create<bool>(this, OnViewChanged);
            // Headers later choose the first report whose id is listed in a metric's Reports, so
            // this list feeds every toolbar's Report attribute.
            ViewService.Reports = await RetrieveReports(dashboard.ReportCategory);
            ViewService.Recommendations = dashboard.Recommendations;
        }

        /// <summary>
        /// Runs after initialization and again whenever parameters change. The user profile flag
        /// decides whether BuildRenderTree shows only the message box, but metrics are reloaded
        /// either way.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            ViewService.IsNoFeature = !PageContext.UserProfile.IsCrisesFeatureAvailable;
            // Called without a metric, so the default null is what GetMeasures receives.
            await RetrieveMetrics();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// The bool itself is ignored; any view change only asks the page to render again.
        /// </summary>
        private void OnViewChanged(bool value)
        {
            StateHasChanged();
        }

        #endregion

        #region Content methods

        /// <summary>
        /// Re-runs disasterQuery through the list's data manager, which reloads the items through
        /// the adaptor. It does nothing when the list has not rendered yet.
        /// </summary>
        protected async Task OnRefreshStarted(Metric metric, SfListView<Disaster> sender)
        {
            if (sender != null)
            {
                // The null-coalescing fallback lets the await finish at once when the list has no
                // DataManager, instead of awaiting null.
                await (sender.DataManager?.ExecuteQueryAsync<Disaster>(disasterQuery) ?? Task.CompletedTask);
            }
        }

        /// <summary>
        /// Selection changes raised by the adaptor use the same path as clicking a title, so both
        /// move the map the same way.
        /// </summary>
        private async Task OnDisasterChanged(Disaster disaster)
        {
            await OnDisasterZoomed(disaster);
        }

        /// <summary>
        /// Null or invalid disasters are ignored. Forecast disasters are shown as an area around
        /// their coordinates and radius; others as site points within that radius. The disaster id
        /// is passed along in both cases.
        /// </summary>
        private async Task OnDisasterZoomed(Disaster disaster)
        {
            if (disaster == null || !disaster.IsValid)
            {
                return;
            }

            if (disaster.IsForecast)
            {
                await (mapWidget?.FindForecastArea(disaster.Latitude, disaster.Longitude, disaster.Radius, disaster.Id) ?? Task.CompletedTask);
            }
            else
            {
                await (mapWidget?.FindSitePoints(disaster.Latitude, disaster.Longitude, disaster.Radius, disaster.Id) ?? Task.CompletedTask);
            }
        }

        /// <summary>
        /// Loads data in three sequential steps (map filters, impacted series, responded series)
        /// and stops before any of them when GetMeasures reports failure.
        /// </summary>
        protected override async Task RetrieveMetrics(Metric metric = null)
        {
            if (!GetMeasures(dashboard, metric, out var measures))
                return;

            // Map metrics.

            var mapValues = mapMetric.Measures.Count();
            // Only the first three map measures are used. With two measures, Values1 and Values2
            // are refilled and Values3 is left as it was.
            IEnumerable<SiteFilter> filters;

            if (mapValues > 0)
            {
                // Each measure title is used as the category when fetching site filters, and the
                // data service's mapper turns the filters into MeasureValue items for the map.
                filters = await DataService.GetSiteFilterByCategory(mapMetric.Measures.ElementAt(0).Title);
                mapMetric.Values1 = DataService.Mapper.Map<IEnumerable<MeasureValue>>(filters).ToList();

                if (mapValues > 1)
                {
                    filters = await DataService.GetSiteFilterByCategory(mapMetric.Measures.ElementAt(1).Title);
                    mapMetric.Values2 = DataService.Mapper.Map<IEnumerable<MeasureValue>>(filters).ToList();
                }

                if (mapValues > 2)
                {
                    filters = await DataService.GetSiteFilterByCategory(mapMetric.Measures.ElementAt(2).Title);
                    mapMetric.Values3 = DataService.Mapper.Map<IEnumerable<MeasureValue>>(filters).ToList();
                }
            }

            // Impacted metrics.

            var values1 = (await RetrieveMeasure(impactedMetric, measures.GetMeasure(impactedMetric, 1)))
                .ToList();
            // Measures 1 and 2 of the metric feed the chart's column and line series. ToList
            // materializes each result, so Any and LastOrDefault below do not enumerate it again.
            var values2 = (await RetrieveMeasure(impactedMetric, measures.GetMeasure(impactedMetric, 2)))
                .ToList();

            // When both series are empty the metric keeps its previous values and note, so the
            // chart keeps its old data.
            if (values1.Any() || values2.Any())
            {
                // The chart title is formatted from the last Value1 of the first series and the
                // last Value2 of the second, using 0 for an empty series. For example, a last
                // Value1 of 12 with an empty second series formats with (12, 0).
                impactedMetric.NoteRegular = Strings.TryFormat(impactedMetric.NoteRegularFormat, values1.LastOrDefault()?.Value1 ?? 0, values2.LastOrDefault()?.Value2 ?? 0);

                impactedMetric.Values1 = values1;
                impactedMetric.Values2 = values2;
            }

            // Responded metrics.

            values1 = (await RetrieveMeasure(respondedMetric, measures.GetMeasure(respondedMetric, 1)))
                .ToList();
            values2 = (await RetrieveMeasure(respondedMetric, measures.GetMeasure(respondedMetric, 2)))
                .ToList();

            if (values1.Any() || values2.Any())
            {
                // Collapses rows that share group value, group name, hint and measure title into
                // one point per group. Value1 becomes the average, rounded by Convert.ToInt64 to
                // the nearest whole number with ties to even: 4 and 7 give 5.5, which becomes 6,
                // while 4 and 5 give 4.5, which becomes 4. Groups keep the order in which they
                // first appear, so LastOrDefault below sees the last group. Each point gets
                // Group2Value -1 and a new Measure holding only the title.
                values1 = values1
                    .GroupBy(v => new
                    {
                        v.Group1Value,
                        v.Group1Name,
                        v.ValueHint,
                        v.Measure.Title
                    })
                    .Select(g => new MeasureValue()
                    {
                        Group1Value = g.Key.Group1Value,
                        Group1Name = g.Key.Group1Name,
                        Group2Value = -1,
                        ValueHint = g.Key.ValueHint,
                        Value1 = Convert.ToInt64(g.Average(s => s.Value1)),
                        Measure = new()
                        {
                            Title = g.Key.Title
                        }
                    })
                    .ToList();

                // Uses the averaged last Value1 and the Ratio of the last point of the second
                // series, the same field the chart plots on the percent axis.
                respondedMetric.NoteRegular = Strings.TryFormat(respondedMetric.NoteRegularFormat, values1.LastOrDefault()?.Value1 ?? 0, values2.LastOrDefault()?.Ratio ?? 0);

                respondedMetric.Values1 = values1;
                respondedMetric.Values2 = values2;
            }
        }

        /// <summary>
        /// Starting as empty Metric objects keeps the render fragments from meeting null before
        /// OnInitializedAsync replaces them.
        /// </summary>
        private Metric disastersMetric = new Metric();

        private Metric impactedMetric = new Metric();

        private Metric respondedMetric = new Metric();

        private Metric mapMetric = new Metric();

        /// <summary>
        /// The same Query instance is given to the list and re-executed on refresh, so both use
        /// identical query settings.
        /// </summary>
        private Query disasterQuery = new Query();
        #endregion

        #region Render methods

        /// <summary>
        /// The two layouts use distinct region sequences (4 and 5), so switching IsPrimaryView
        /// replaces the whole layout subtree instead of diffing one into the other. Each helper
        /// opens its own region, which is why their sequence numbers restart at 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ViewService.IsNoFeature)
            {
                builder.OpenComponent<MessageBox>(0);
                builder.AddAttribute(1, "IsDashboardMode", true);
                builder.AddAttribute(2, "Message", Resources.Messages.NotGranted.Value);
                builder.AddAttribute(3, "Text", Resources.Messages.NoFeature.Value);
                builder.CloseComponent();
                return;
            }

            if (mapMetric.IsPrimaryView)
            {
                // On the 12-column grid, the disaster list fills columns 0–2 for 6 rows. The map
                // spans columns 3–10 on rows 0–2. Below it, the impacted chart takes columns 3–6
                // and the responded chart columns 7–10, on rows 3–5.
                BuildDashboard(builder, 4, 12, panels =>
                {
                    BuildPanel(panels, 0, 0, 0, 3, 6, "metric", DisastersHeader, DisastersContent);
                    BuildPanel(panels, 1, 0, 3, 8, 3, null, null, MapContent);
                    BuildPanel(panels, 2, 3, 3, 4, 3, "metric",
                        MetricHeader(impactedMetric, () => OnExportStarted(impactedMetric, impactedChart)),
                        ChartContent(impactedMetric, false, chart => impactedChart = chart));
                    BuildPanel(panels, 3, 3, 7, 4, 3, "metric",
                        MetricHeader(respondedMetric, () => OnExportStarted(respondedMetric, respondedChart)),
                        ChartContent(respondedMetric, true, chart => respondedChart = chart));
                });
                return;
            }

            // The map-only view uses a finer 28-column grid with one 26×14 panel.
            BuildDashboard(builder, 5, 28, panels =>
            {
                BuildPanel(panels, 0, 0, 0, 26, 14, "metric", null, MapContent);
            });
        }

        /// <summary>
        /// Wraps the given panels in a fixed dashboard layout with resizing, dragging and floating
        /// turned off and a cell aspect ratio of 1, so cells are square and panel heights follow
        /// the column width.
        /// </summary>
        private static void BuildDashboard(RenderTreeBuilder builder, int sequence, int columns, RenderFragment panels)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfDashboardLayout>(0);
            builder.AddAttribute(1, "AllowResizing", false);
            builder.AddAttribute(2, "AllowDragging", false);
            builder.AddAttribute(3, "AllowFloating", false);
            builder.AddAttribute(4, "CellSpacing", new double[] { 15, 15 });
            builder.AddAttribute(5, "CellAspectRatio", 1d);
            builder.AddAttribute(6, "Columns", columns);
            // The panels fragment is hosted inside DashboardLayoutPanels, where each BuildPanel
            // call adds one panel.
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<DashboardLayoutPanels>(8);
                layout.AddAttribute(9, "ChildContent", panels);
                layout.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// CssClass and HeaderTemplate are added only when given, so the map panel renders with
        /// neither. ContentTemplate is always set.
        /// </summary>
        private static void BuildPanel(RenderTreeBuilder builder, int sequence, int row, int column, int sizeX, int sizeY, string cssClass, RenderFragment header, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DashboardLayoutPanel>(0);
            builder.AddAttribute(1, "Row", row);
            builder.AddAttribute(2, "Column", column);
            builder.AddAttribute(3, "SizeX", sizeX);
            builder.AddAttribute(4, "SizeY", sizeY);
            if (cssClass != null)
            {
                builder.AddAttribute(5, "CssClass", cssClass);
            }
            if (header != null)
            {
                builder.AddAttribute(6, "HeaderTemplate", header);
            }
            builder.AddAttribute(7, "ContentTemplate", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Export and refresh buttons are hidden, but the refresh callback is still passed in,
        /// pointing at the captured list.
        /// </summary>
        private RenderFragment DisastersHeader => builder =>
        {
            builder.OpenComponent<MetricToolbar>(0);
            builder.AddAttribute(1, "Title", disastersMetric.Title);
            builder.AddAttribute(2, "IsExportShown", false);
            builder.AddAttribute(3, "IsRefreshShown", false);
            builder.AddAttribute(4, "RefreshStarted", EventCallback.Factory.Create(this, () => OnRefreshStarted(disastersMetric, disastersList)));
            // FirstOrDefault yields null when none of the metric's report ids is among the loaded
            // reports.
            builder.AddAttribute(5, "Report", ViewService.Reports.FirstOrDefault(v => disastersMetric.Reports.Contains(v.Id)));
            builder.CloseComponent();
        };

        /// <summary>
        /// Binds the list through a custom adaptor: DisasterAdaptor sits inside SfDataManager and
        /// raises DisasterChanged, which moves the map. Field settings map items by Id, Title and
        /// Group, and Group drives the group headers.
        /// </summary>
        private RenderFragment DisastersContent => builder =>
        {
            builder.OpenComponent<SfListView<Disaster>>(0);
            builder.AddAttribute(1, "Query", disasterQuery);
            builder.AddAttribute(2, "CssClass", "e-list-template multi-line");
            builder.AddAttribute(3, "EnableVirtualization", false);
            builder.AddAttribute(4, "Height", "100%");
            builder.AddAttribute(5, "ShowHeader", false);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(list =>
            {
                list.OpenComponent<SfDataManager>(7);
                list.AddAttribute(8, "Adaptor", Syncfusion.Blazor.Adaptors.CustomAdaptor);
                list.AddAttribute(9, "ChildContent", (RenderFragment)(manager =>
                {
                    manager.OpenComponent<DisasterAdaptor>(10);
                    manager.AddAttribute(11, "DisasterChanged", EventCallback.Factory.Create<Disaster>(this, OnDisasterChanged));
                    manager.CloseComponent();
                }));
                list.CloseComponent();

                list.OpenComponent<ListViewFieldSettings<Disaster>>(12);
                list.AddAttribute(13, "Id", "Id");
                list.AddAttribute(14, "Text", "Title");
                list.AddAttribute(15, "GroupBy", "Group");
                list.CloseComponent();

                list.OpenComponent<ListViewTemplates<Disaster>>(16);
                list.AddAttribute(17, "Template", (RenderFragment<Disaster>)DisasterTemplate);
                list.AddAttribute(18, "GroupTemplate", (RenderFragment<ComposedItemModel<Disaster>>)DisasterGroupTemplate);
                list.CloseComponent();
            }));
            // Stores the list so OnRefreshStarted can re-execute its query.
            builder.AddComponentReferenceCapture(19, value => disastersList = (SfListView<Disaster>)value);
            builder.CloseComponent();
        };

        private RenderFragment DisasterTemplate(Disaster context) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-list-wrapper e-list-avatar e-list-multi-line");

            builder.OpenElement(2, "span");
            // The avatar class comes from the lower-cased category, so "Flood" gives
            // "incident-flood".
            builder.AddAttribute(3, "class", "e-avatar widget-icon incident-" + context.Category.ToLower());
            builder.CloseElement();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "item-box");

            // Only defined disasters get a clickable title that zooms the map; others show the
            // title as plain text.
            if (context.IsDefined)
            {
                builder.OpenElement(6, "span");
                builder.AddAttribute(7, "class", "e-list-content e-text-wrap item-title item-action");
                builder.AddAttribute(8, "style", "flex: 80%");
                builder.AddAttribute(9, "title", Resources.Labels.ShowDisaster);
                builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnDisasterZoomed(context)));
                builder.AddContent(11, context.Title);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(12, "span");
                builder.AddAttribute(13, "class", "e-list-content e-text-wrap item-title");
                builder.AddAttribute(14, "style", "flex: 80%");
                builder.AddContent(15, context.Title);
                builder.CloseElement();
            }

            if (context.IsValid)
            {
                // Adds "s" unless the count is exactly 1. With a format such as "{0} site", 3
                // gives "3 sites" and 1 gives "1 site".
                var sites = string.Format(disastersMetric.NoteRegularFormat, context.TotalSites) + (context.TotalSites == 1 ? string.Empty : "s");

                builder.OpenElement(16, "span");
                builder.AddAttribute(17, "class", "e-list-content");
                builder.AddAttribute(18, "style", "flex: 20%; text-align: right;");
                builder.AddAttribute(19, "title", sites);
                builder.AddContent(20, sites);
                builder.CloseElement();
            }

            builder.OpenElement(21, "span");
            builder.AddAttribute(22, "class", "e-list-content");
            builder.AddAttribute(23, "style", "flex: 80%");
            builder.AddContent(24, context.Location);
            builder.CloseElement();

            // The impacted count uses the metric's highlight format and appears only for impacted
            // disasters.
            if (context.IsImpacted)
            {
                var impacted = string.Format(disastersMetric.NoteHighlightFormat, context.ImpactedSites);

                builder.OpenElement(25, "span");
                builder.AddAttribute(26, "class", "e-list-content");
                builder.AddAttribute(27, "style", "font-size: 0.9em; flex: 20%; text-align: right;");
                builder.AddAttribute(28, "title", impacted);
                builder.AddContent(29, impacted);
                builder.CloseElement();
            }

            // Closes the item box first, then the outer wrapper opened at the top of the template.
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// A group header shows just the group's text in the list's wrapper styling.
        /// </summary>
        private static RenderFragment DisasterGroupTemplate(ComposedItemModel<Disaster> context) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-list-wrapper");
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "e-list-item-content");
            builder.AddContent(4, context.Text);
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// Both layouts use this fragment, so mapWidget always refers to whichever map is currently
        /// rendered.
        /// </summary>
        private RenderFragment MapContent => builder =>
        {
            builder.OpenComponent<MapWidget>(0);
            builder.AddAttribute(1, "Metric", mapMetric);
            builder.AddComponentReferenceCapture(2, value => mapWidget = (MapWidget)value);
            builder.CloseComponent();
        };

        /// <summary>
        /// The export action and the category selection are bound to the given metric, so one
        /// helper serves both chart panels.
        /// </summary>
        private RenderFragment MetricHeader(Metric metric, Func<Task> exportStarted) => builder =>
        {
            builder.OpenComponent<MetricToolbar>(0);
            builder.AddAttribute(1, "Title", metric.Title);
            builder.AddAttribute(2, "Tooltip", metric.Description);
            builder.AddAttribute(3, "ExportStarted", EventCallback.Factory.Create(this, exportStarted));
            builder.AddAttribute(4, "Report", ViewService.Reports.FirstOrDefault(v => metric.Reports.Contains(v.Id)));
            builder.AddAttribute(5, "Categories", metric.GetCategories());
            builder.AddAttribute(6, "Category", metric.SelectedCategory);
            builder.AddAttribute(7, "CategorySelected", EventCallback.Factory.Create<string>(this, category => OnCategoryChanged(metric, category)));
            builder.CloseComponent();
        };

        /// <summary>
        /// Draws the metric as a column series from Values1 and a line series from Values2, both
        /// keyed by Group1Name. With hasRatioAxis the line plots Ratio on a second "percents" axis;
        /// otherwise it plots Value2 on the primary axis. The chart title is the note formatted in
        /// RetrieveMetrics.
        /// </summary>
        private RenderFragment ChartContent(Metric metric, bool hasRatioAxis, Action<SfChart> chartCaptured) => builder =>
        {
            builder.OpenComponent<SfChart>(0);
            builder.AddAttribute(1, "Title", metric.NoteRegular);
            builder.AddAttribute(2, "Palettes", metric.Palette.ToArray());
            builder.AddAttribute(3, "Height", "100%");
            builder.AddAttribute(4, "Width", "100%");
            builder.AddAttribute(5, "EnableAnimation", true);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(chart =>
            {
                chart.OpenComponent<ChartArea>(7);
                chart.AddAttribute(8, "ChildContent", (RenderFragment)(area =>
                {
                    area.OpenComponent<ChartAreaBorder>(9);
                    area.AddAttribute(10, "Width", 0d);
                    area.CloseComponent();
                }));
                chart.CloseComponent();

                chart.OpenComponent<ChartTitleStyle>(11);
                chart.AddAttribute(12, "Color", dashboard.TitleColor);
                chart.AddAttribute(13, "FontFamily", dashboard.FontFamily);
                chart.AddAttribute(14, "FontWeight", "normal");
                chart.AddAttribute(15, "Size", dashboard.TitleSize);
                chart.AddAttribute(16, "TextAlignment", Charts.Alignment.Near);
                chart.CloseComponent();

                chart.OpenComponent<ChartLegendSettings>(17);
                chart.AddAttribute(18, "Alignment", Charts.Alignment.Center);
                chart.AddAttribute(19, "Position", Charts.LegendPosition.Top);
                chart.AddAttribute(20, "Padding", dashboard.LegendPadding);
                chart.AddAttribute(21, "ToggleVisibility", false);
                chart.AddAttribute(22, "Visible", true);
                chart.AddAttribute(23, "ChildContent", (RenderFragment)(legend =>
                {
                    legend.OpenComponent<ChartLegendTextStyle>(24);
                    legend.AddAttribute(25, "Color", dashboard.LegendColor);
                    legend.AddAttribute(26, "FontFamily", dashboard.FontFamily);
                    legend.AddAttribute(27, "Size", dashboard.LegendSize);
                    legend.CloseComponent();
                }));
                chart.CloseComponent();

                chart.OpenComponent<ChartPrimaryXAxis>(28);
                chart.AddAttribute(29, "ValueType", Charts.ValueType.Category);
                chart.AddAttribute(30, "Interval", 1d);
                chart.AddAttribute(31, "ChildContent", (RenderFragment)(axis =>
                {
                    axis.OpenComponent<ChartAxisLabelStyle>(32);
                    axis.AddAttribute(33, "Color", dashboard.AxisColor);
                    axis.AddAttribute(34, "FontFamily", dashboard.FontFamily);
                    axis.AddAttribute(35, "FontWeight", "600");
                    axis.AddAttribute(36, "Size", dashboard.AxisSize);
                    axis.CloseComponent();
                    axis.OpenComponent<ChartAxisMajorGridLines>(37);
                    axis.AddAttribute(38, "Width", 0d);
                    axis.CloseComponent();
                    axis.OpenComponent<ChartAxisMajorTickLines>(39);
                    axis.AddAttribute(40, "Width", 0d);
                    axis.CloseComponent();
                }));
                chart.CloseComponent();

                // The value axis is hidden (transparent labels, no grid, ticks or line) because
                // data labels show the values on the points.
                chart.OpenComponent<ChartPrimaryYAxis>(41);
                chart.AddAttribute(42, "ChildContent", HiddenAxis);
                chart.CloseComponent();

                // Only the responded chart gets this axis. Its name "percents" must match the
                // YAxisName given to the line series below.
                if (hasRatioAxis)
                {
                    chart.OpenComponent<ChartAxes>(43);
                    chart.AddAttribute(44, "ChildContent", (RenderFragment)(axes =>
                    {
                        axes.OpenComponent<ChartAxis>(45);
                        axes.AddAttribute(46, "Name", "percents");
                        axes.AddAttribute(47, "LabelFormat", "0%");
                        axes.AddAttribute(48, "OpposedPosition", true);
                        axes.AddAttribute(49, "ChildContent", HiddenAxis);
                        axes.CloseComponent();
                    }));
                    chart.CloseComponent();
                }

                chart.OpenComponent<ChartSeriesCollection>(50);
                chart.AddAttribute(51, "ChildContent", (RenderFragment)(series =>
                {
                    series.OpenComponent<ChartSeries>(52);
                    series.AddAttribute(53, "DataSource", metric.Values1);
                    series.AddAttribute(54, "XName", "Group1Name");
                    series.AddAttribute(55, "YName", "Value1");
                    series.AddAttribute(56, "TooltipMappingName", "ValueExcerpt");
                    // The legend name is the first value's measure title, or empty when there are
                    // no values.
                    series.AddAttribute(57, "Name", metric.Values1.FirstOrDefault()?.Measure?.Title ?? string.Empty);
                    series.AddAttribute(58, "Type", Charts.ChartSeriesType.Column);
                    series.AddAttribute(59, "LegendShape", Charts.LegendShape.Rectangle);
                    series.AddAttribute(60, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<ChartCornerRadius>(61);
                        column.AddAttribute(62, "TopLeft", 7d);
                        column.AddAttribute(63, "TopRight", 7d);
                        column.CloseComponent();
                        column.OpenComponent<ChartMarker>(64);
                        column.AddAttribute(65, "ChildContent", DataLabel(Charts.LabelPosition.Outer));
                        column.CloseComponent();
                    }));
                    series.CloseComponent();

                    series.OpenComponent<ChartSeries>(66);
                    series.AddAttribute(67, "DataSource", metric.Values2);
                    if (hasRatioAxis)
                    {
                        series.AddAttribute(68, "YAxisName", "percents");
                    }
                    series.AddAttribute(69, "XName", "Group1Name");
                    series.AddAttribute(70, "YName", hasRatioAxis ? "Ratio" : "Value2");
                    series.AddAttribute(71, "TooltipMappingName", "ValueExcerpt");
                    series.AddAttribute(72, "Name", metric.Values2.FirstOrDefault()?.Measure?.Title ?? string.Empty);
                    series.AddAttribute(73, "Type", Charts.ChartSeriesType.Line);
                    series.AddAttribute(74, "LegendShape", Charts.LegendShape.InvertedTriangle);
                    series.AddAttribute(75, "Width", 2d);
                    series.AddAttribute(76, "ChildContent", (RenderFragment)(line =>
                    {
                        line.OpenComponent<ChartMarker>(77);
                        line.AddAttribute(78, "Shape", Charts.ChartShape.Circle);
                        line.AddAttribute(79, "Height", 3d);
                        line.AddAttribute(80, "Width", 3d);
                        line.AddAttribute(81, "Visible", true);
                        line.AddAttribute(82, "ChildContent", DataLabel(Charts.LabelPosition.Auto));
                        line.CloseComponent();
                    }));
                    series.CloseComponent();
                }));
                chart.CloseComponent();

                chart.OpenComponent<ChartTooltipSettings>(83);
                chart.AddAttribute(84, "Enable", true);
                chart.AddAttribute(85, "EnableMarker", false);
                chart.AddAttribute(86, "Header", "");
                // The tooltip shows the point's tooltip text, which each series maps from
                // ValueExcerpt through TooltipMappingName.
                chart.AddAttribute(87, "Format", "${point.tooltip}");
                chart.AddAttribute(88, "Duration", 1d);
                chart.AddAttribute(89, "Fill", dashboard.TooltipFill);
                chart.AddAttribute(90, "Opacity", dashboard.TooltipOpacity);
                chart.AddAttribute(91, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<ChartTooltipBorder>(92);
                    tooltip.AddAttribute(93, "Color", dashboard.LabelColor);
                    tooltip.AddAttribute(94, "Width", 1d);
                    tooltip.CloseComponent();
                    tooltip.OpenComponent<ChartTooltipTextStyle>(95);
                    tooltip.AddAttribute(96, "Color", dashboard.LabelColor);
                    tooltip.AddAttribute(97, "FontFamily", dashboard.FontFamily);
                    tooltip.AddAttribute(98, "Size", dashboard.LabelSize);
                    tooltip.CloseComponent();
                }));
                chart.CloseComponent();
            }));
            // Hands the chart to the caller's callback, which stores it in impactedChart or
            // respondedChart for export.
            builder.AddComponentReferenceCapture(99, value => chartCaptured((SfChart)value));
            builder.CloseComponent();
        };

        /// <summary>
        /// Shared by the primary Y axis and the percent axis so both stay invisible in the same
        /// way.
        /// </summary>
        private static RenderFragment HiddenAxis => axis =>
        {
            axis.OpenComponent<ChartAxisLabelStyle>(0);
            axis.AddAttribute(1, "Color", "transparent");
            axis.CloseComponent();
            axis.OpenComponent<ChartAxisMajorGridLines>(2);
            axis.AddAttribute(3, "Width", 0d);
            axis.CloseComponent();
            axis.OpenComponent<ChartAxisMajorTickLines>(4);
            axis.AddAttribute(5, "Width", 0d);
            axis.CloseComponent();
            axis.OpenComponent<ChartAxisLineStyle>(6);
            axis.AddAttribute(7, "Width", 0d);
            axis.CloseComponent();
        };

        /// <summary>
        /// Column series place labels outside the bar (Outer) and line series let the chart choose
        /// (Auto); both use the dashboard's label font.
        /// </summary>
        private RenderFragment DataLabel(Charts.LabelPosition position) => marker =>
        {
            marker.OpenComponent<ChartDataLabel>(0);
            marker.AddAttribute(1, "Position", position);
            marker.AddAttribute(2, "Visible", true);
            marker.AddAttribute(3, "ChildContent", (RenderFragment)(label =>
            {
                label.OpenComponent<ChartDataLabelFont>(4);
                label.AddAttribute(5, "Color", dashboard.LabelColor);
                label.AddAttribute(6, "FontFamily", dashboard.FontFamily);
                label.AddAttribute(7, "FontWeight", "600");
                label.AddAttribute(8, "Size", dashboard.LabelSize);
                label.CloseComponent();
            }));
            marker.CloseComponent();
        };

        #endregion

    }
}
