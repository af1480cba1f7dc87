/*
 * Holds a dashboard's content and chart styling; with nullable checks on, every reference property
 * starts non-null, so a new Dashboard has empty lists and strings and ready default styles.
 */
#nullable enable

namespace DraveRa.Core.Models.Insight;

/// <summary>
/// A page's metrics, recommendations, report category and the styles its charts and grids use.
/// </summary>
public class Dashboard
{
    public string Id { get; set; } = String.Empty;

    public IEnumerable<Metric> Metrics { get; set; } = Enumerable.Empty<Metric>();

    public IEnumerable<FilterItem> Recommendations { get; set; } = Enumerable.Empty<FilterItem>();

    public string SearchPlaceholder { get; set; } = String.Empty;

    public string ReportCategory { get; set; } = String.Empty;

    /// <summary>
    /// A CSS font stack: later names are fallbacks when an earlier one is missing.
    /// </summary>
    public string FontFamily { get; set; } = "Segoe UI, Helvetica, Arial, sans-serif";

    public string HeaderColor { get; set; } = "#1F2A33";

    public string HeaderSize { get; set; } = "16px";

    public string TitleColor { get; set; } = "#1F2A33";

    public string TitleSize { get; set; } = "14px";

    public string SubTitleSize { get; set; } = "13px";

    public string AxisColor { get; set; } = "#5A6670";

    public string AxisSize { get; set; } = "12px";

    public string LabelColor { get; set; } = "#5A6670";

    public string LabelSize { get; set; } = "12px";

    public string LegendColor { get; set; } = "#5A6670";

    public string LegendSize { get; set; } = "12px";

    /// <summary>
    /// Sizes are CSS strings with units, while LegendPadding and TooltipOpacity are doubles with
    /// none.
    /// </summary>
    public double LegendPadding { get; set; } = 8;

    public string ValueColor { get; set; } = "#1F2A33";

    public string ValueSize { get; set; } = "13px";

    public string TooltipFill { get; set; } = "#1F2A33";

    /// <summary>
    /// 0.9 means 90% opaque, on a 0 to 1 scale.
    /// </summary>
    public double TooltipOpacity { get; set; } = 0.9;
}
