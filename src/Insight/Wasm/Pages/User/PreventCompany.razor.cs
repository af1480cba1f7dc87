/*
 * Shows one company's risk dashboard, picked by the route id. On initialization it takes six
 * metrics from the shared dashboard by id and stores the current path as the back route. When the
 * id changes, it loads and maps the company and sets the search placeholder and the
 * recommendations. For a shared company it also sets up detailed reports tagged with the company
 * name and supplier id, then fills the metrics. RetrieveMetrics fills impacted, responded, risks
 * and mitigation on every call, and rating and outage only when it is called without a metric.
 */
using AutoMapper;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

using DraveRa.Core;
using DraveRa.Core.Models;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Utility;
using DraveRa.Insight.Wasm.Shared;
using DraveRa.Insight.Wasm.Shared.Layouts;

using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.CircularGauge;
using Syncfusion.Blazor.Grids;

using ChartTheme = Syncfusion.Blazor.DataVizCommon.Theme;
using GaugeTheme = Syncfusion.Blazor.CircularGauge.Theme;

namespace DraveRa.Insight.Wasm.Pages.User;

[Authorize]
[Layout(typeof(DashboardLayout))]
[Route("/prevent/{id}")]
public partial class PreventCompany : DashboardPage
{
  #region Properties
  private Company? company;
  private SfChart? impactedChart;
  private SfChart? respondedChart;
  private SfCircularGauge? ratingGauge;
  private SfChart? mitigationChart;
  private SfChart? outageChart;
  private SfGrid<Trend>? risksTable;

  /// <summary>
  /// Set only while one company replaces an earlier one, and cleared at the end of
  /// OnParametersSetAsync.
  /// </summary>
  private bool resetView;

  /// <summary>
  /// The id last loaded, compared with Id to skip reloading the same company.
  /// </summary>
  private string? companyId;

  /// <summary>
  /// Assigned in OnInitialized before any parameter handling uses them.
  /// </summary>
  private Metric impactedMetric = default!;
  private Metric respondedMetric = default!;
  private Metric ratingMetric = default!;
  private Metric mitigationMetric = default!;
  private Metric outageMetric = default!;
  private Metric risksMetric = default!;

  #endregion Properties

  #region Events / Event Handlers
  protected override void OnInitialized()
  {
    base.OnInitialized();

    // First throws when no metric has the id, so the dashboard must define all six.
    impactedMetric = dashboard.Metrics.First(v => v.Id == "impacted");
    respondedMetric = dashboard.Metrics.First(v => v.Id == "responded");
    ratingMetric = dashboard.Metrics.First(v => v.Id == "rating");
    mitigationMetric = dashboard.Metrics.First(v => v.Id == "mitigation");
    outageMetric = dashboard.Metrics.First(v => v.Id == "outage");
    risksMetric = dashboard.Metrics.First(v => v.Id == "risks");

    ViewService.BackRoute = Navigation.GetPath(true);
  }

  protected override async Task OnParametersSetAsync()
  {
    // The comparison ignores case, so "ABC" after "abc" does not reload.
    if (string.IsNullOrWhiteSpace(Id) || string.Equals(companyId, Id, StringComparison.OrdinalIgnoreCase))
      return;

    // Only a reload over a previous company sets the flag; the first load does not.
    if (!string.IsNullOrWhiteSpace(companyId))
      resetView = true;

    companyId = Id ?? string.Empty;

    company = DataService.Mapper.Map<Company>(await DataService.GetCompanyById(companyId));
    ViewService.SearchPlaceholder = company.Name;
    // Keeps recommendations whose category equals either the completion or the mitigation status.
    ViewService.Recommendations = dashboard.Recommendations.Where(v => v.Category == company.CompletionStatus ||
                                                                       v.Category == company.MitigationStatus).ToArray();

    if (company.IsShared)
    {
      // Select is deferred, so the suffix and supplier parameter are written onto each report when
      // Reports is enumerated, and again on each later enumeration.
      ViewService.Reports = (await RetrieveReports(dashboard.ReportCategory, onlyDetailed: true, companyId)).Select(v =>
      {
        v.FileNameSuffix = company.Name;
        v.Parameters = new[] { new RenderNameValue { Name = RenderParameter.SupplierId.Name, Value = companyId } };
        return v;
      });

      await RetrieveMetrics();
    }
    else
    {
      ViewService.Reports = Enumerable.Empty<Report>();
    }

    resetView = false;
  }

  protected override async Task RetrieveMetrics(Metric? metric = null)
  {
    // When no measures come back, nothing is updated.
    if (!GetMeasures(dashboard, metric, out var measures))
      return;

    var values1 = (await RetrieveMeasure(impactedMetric, measures.GetMeasure(impactedMetric, 1), company)).ToList();
    var values2 = (await RetrieveMeasure(impactedMetric, measures.GetMeasure(impactedMetric, 2), company)).ToList();

    // Values are replaced only when a series has data, so empty results leave the earlier values
    // in place.
    if (values1.Any() || values2.Any())
    {
      // The note uses the last Value1 of series 1 and the last Value2 of series 2, with 0 for an
      // empty series.
      impactedMetric.NoteRegular = Strings.TryFormat(impactedMetric.NoteRegularFormat, values1.LastOrDefault()?.Value1 ?? 0, values2.LastOrDefault()?.Value2 ?? 0);
      impactedMetric.Values1 = values1;
      impactedMetric.Values2 = values2;
    }

    values1 = (await RetrieveMeasure(respondedMetric, measures.GetMeasure(respondedMetric, 1), company)).ToList();
    values2 = (await RetrieveMeasure(respondedMetric, measures.GetMeasure(respondedMetric, 2), company)).ToList();

    if (values1.Any() || values2.Any())
    {
      //	group to average & round in case of company group
      values1 = values1.GroupBy(v => new { v.Group1Value, v.Group1Name, v.ValueHint, v.Measure.Title })
                       .Select(g => new MeasureValue
                       {
                         Group1Value = g.Key.Group1Value,
                         Group1Name = g.Key.Group1Name,
                         Group2Value = -1,
                         ValueHint = g.Key.ValueHint,
                         Value1 = Convert.ToInt64(g.Average(s => s.Value1)),
                         Measure = new Measure { Title = g.Key.Title }
                       })
                       .ToList();
      // With the rows averaged, two entries of 10 and 15 give 12.5, which Convert.ToInt64 rounds
      // to even, giving 12.
      respondedMetric.NoteRegular = Strings.TryFormat(respondedMetric.NoteRegularFormat, values1.LastOrDefault()?.Value1 ?? 0, values2.LastOrDefault()?.Ratio ?? 0);
      respondedMetric.Values1 = values1;
      respondedMetric.Values2 = values2;
    }

    values1 = (await RetrieveMeasure(risksMetric, measures.GetMeasure(risksMetric, 1), company)).ToList();

    if (values1.Any())
    {
      risksMetric.Values = values1;
      // Trends are derived from Values, so Values must be set first.
      risksMetric.SetTrends();
    }

    values1 = (await RetrieveMeasure(mitigationMetric, measures.GetMeasure(mitigationMetric, 1), company)).ToList();

    if (values1.Any())
      mitigationMetric.Values = values1;

    // A refresh for a single metric skips rating and outage.
    if (metric is null)
    {
      values1 = (await RetrieveMeasure(ratingMetric, measures.GetMeasure(ratingMetric, 1), company)).ToList();

      // With no data, a single zero point in the BCP group still gives the gauge a value.
      if (!values1.Any())
        values1.Add(new MeasureValue { Group2Value = RiskType.BCP.Value, Value1 = 0 });

      ratingMetric.NoteHighlight = ratingMetric.NoteHighlightFormat;
      // A null IsCompleted counts as not completed and leaves the note empty.
      ratingMetric.NoteRegular = company.IsCompleted != true ? string.Empty : Strings.FormatWhoWhen(company.SubmittedBy, company.SubmittedOn, Resources.Labels.PrefixSubmitted.Value, System.Globalization.CultureInfo.CurrentCulture);
      ratingMetric.Values = values1;

      // Runs after Values is set, because the rating is worked out from this metric.
      await RetrieveRating(ratingMetric);

      values1 = (await RetrieveMeasure(outageMetric, measures.GetMeasure(outageMetric, 1), company)).ToList();

      if (values1.Any())
      {
        var hint = values1.FirstOrDefault()?.ValueHint ?? string.Empty;

        // The hint is split at its last ", ". For example, "Region, Site, hours" gives "Region,
        // Site" and "hours"; a hint without one is kept whole, with no unit.
        var index = hint.LastIndexOf(", ");

        string firstParts = index < 0 ? hint : hint[..index];
        // Starting after the comma and trimming drops the space, so ", hours" gives "hours".
        string lastPart = index < 0 ? string.Empty : hint[(index + 1)..].Trim();

        // Values1 and Values3 change the shared items in place, so a point in both series takes
        // the same hint.
        outageMetric.Values1 = values1.Where(v => v.Value1 > 0).Select(v =>
        {
          v.ValueHint = firstParts;
          return v;
        }).ToList();

        outageMetric.Values2 = values1.Where(v => v.Value2 > 0).Select(v =>
        {
          // A copy keeps this hint apart from the one the other series give the same point.
          v = v.Copy();
          // A value of 1 or less trims the trailing "s", so "hours" becomes "hour".
          v.ValueHint = $"{firstParts}<br>{(v.Value2 > 1 ? lastPart : lastPart.TrimEnd('s'))}";
          return v;
        }).ToList();

        outageMetric.Values3 = values1.Where(v => v.Value3 > 0).Select(v =>
        {
          v.ValueHint = firstParts;
          return v;
        }).ToList();
      }
    }
  }
  #endregion Events / Event Handlers
}
