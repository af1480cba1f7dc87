/*
 * Authorized dashboard page at "/financial" that shows a public-metric trend and a searchable
 * company risk table tied to a probability metric. On initialization it picks both metrics from
 * the dashboard by id, fills the shared view service with the placeholder, recommendations and
 * reports, then loads data through RetrieveMetrics. The grid reference is bound by the markup and
 * used for searching.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using DraveRa.Core.Models;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Services.Insight;
using DraveRa.Insight.Wasm.Shared;
using DraveRa.Insight.Wasm.Shared.Layouts;
using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Layouts;
using ValueType = Syncfusion.Blazor.Charts.ValueType;

namespace DraveRa.Insight.Wasm.Pages.User
{
    [Authorize]
    [Layout(typeof(DashboardLayout))]
    [Route("/financial")]
    public partial class FinancialSummary : DashboardPage
    {
        private Metric publicMetric = new();
        private Metric probabilityMetric = new();

        private SfAccumulationChart? publicAccm;

        private SfChart? publicTrend;

        private SfGrid<CompanyRisk>? probabilityTable;
        private IEnumerable<CompanyRisk> probabilityData = Enumerable.Empty<CompanyRisk>();

        protected override async Task OnInitializedAsync()
        {
            base.OnInitialized();

            // First throws if the dashboard has no metric with this id, so both ids must exist
            // before the page can load.
            publicMetric = dashboard.Metrics.First(v => v.Id == "public");

            probabilityMetric = dashboard.Metrics.First(v => v.Id == "probability");

            ViewService.SearchPlaceholder = dashboard.SearchPlaceholder;

            ViewService.Recommendations = dashboard.Recommendations;

            ViewService.Reports = await RetrieveReports(dashboard.ReportCategory);

            await RetrieveMetrics();
        }

        protected override void OnParametersSet()
        {
            // Runs on every parameter update, so the no-feature flag follows the current user
            // profile.
            ViewService.IsNoFeature = !PageContext.UserProfile.IsFinancialFeatureAvailable;
        }

        public void ActionFailureHandler(FailureEventArgs args)
        {
            var exc = args?.Error;
        }

        private async Task OnSearchChanged(InputEventArgs args)
        {
            // The grid reference stays null until the markup binds it, so searches before then are
            // ignored.
            if (probabilityTable != null)
            await probabilityTable.SearchAsync(args.Value);
        }
        #region Data Services

        protected override async Task RetrieveMetrics(Metric? metric = null)
        {
            // When no measures are found, neither the trend nor the table is loaded.
            if (!GetMeasures(dashboard, metric, out var measures))
            {
                return;
            }

            await RetrieveTrend(publicMetric, measures.GetMeasure(publicMetric, 1));



            // The initial call passes no metric, so the risk table and probability values load in
            // this branch.
            if (metric == null)
            {
                var reports = await RetrieveReports(dashboard.ReportCategory, true);

                // FirstOrDefault gives null when no report matches the probability metric's report
                // ids.
                var report = reports.FirstOrDefault(v => probabilityMetric.Reports.Contains(v.Id));
                var data = await DataService.GetCompanyRiskByRisk(probabilityMetric.RiskId);
                // Select is deferred, so each enumeration of probabilityData runs the mapping and
                // reassigns Report.
                probabilityData = DataService.Mapper.Map<IEnumerable<CompanyRisk>>(data).Select(v =>
                {
                    // Passes one parameter that carries the company id under the supplier id name.
                    v.Report = Report.MakeDownloadable(report, v.CompanyName, Enumerable.Repeat(new RenderNameValue {Name = RenderParameter.SupplierId.Name, Value = v.CompanyId }, 1));

                    return v;
                });

                var values = (await RetrieveMeasure(probabilityMetric, measures.GetMeasure(probabilityMetric, 1))).ToList();
                probabilityMetric.NoteRegular = probabilityMetric.NoteRegularFormat ;
                probabilityMetric.Values = values;
            }
        }

        #endregion

    }
}
