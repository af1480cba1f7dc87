/*
 * Describes a report: its id, display text, subscription state, interactive link and the inputs a
 * download needs. The file name suffix and render parameters are set per download on a copy. A
 * shared Report instance therefore keeps its own values while each download gets its own.
 */
#nullable enable

namespace DraveRa.Core.Models.Insight;

/// <summary>
/// A report the backend renders, or an interactive one opened by its link. The constants are the
/// ids of the reports that metrics and the map refer to.
/// </summary>
public class Report
{
    /// <summary>
    /// Each value equals its constant's name, so the id and the name stay interchangeable.
    /// </summary>
    public const string CompanyImpactResponseDetail = "CompanyImpactResponseDetail";
    public const string CompanyRiskAssessment = "CompanyRiskAssessment";
    public const string CompanyCompletionSummary = "CompanyCompletionSummary";
    public const string CompanyRiskRatings = "CompanyRiskRatings";
    public const string CompanyManagementSummary = "CompanyManagementSummary";
    public const string CompanyImpactResponseLatest = "CompanyImpactResponseLatest";
    public const string CompanyImpactResponses = "CompanyImpactResponses";
    public const string CompanyFinancialSummary = "CompanyFinancialSummary";
    public const string CompanyFinancialAssessment = "CompanyFinancialAssessment";
    public const string FinancialHealthReport = "FinancialHealthReport";
    public const string SitesInGeographicArea = "SitesInGeographicArea";
    public const string ProductsInGeographicArea = "ProductsInGeographicArea";

    public string Id { get; set; } = String.Empty;

    public string Title { get; set; } = String.Empty;

    public string Description { get; set; } = String.Empty;

    public string Category { get; set; } = String.Empty;

    public string FileName { get; set; } = String.Empty;

    public string FileNameSuffix { get; set; } = String.Empty;

    public IEnumerable<RenderNameValue> Parameters { get; set; } = Enumerable.Empty<RenderNameValue>();

    public bool IsDetailed { get; set; }

    public bool IsInteractive { get; set; }

    public string InteractiveUrl { get; set; } = String.Empty;

    public string InteractiveParameters { get; set; } = String.Empty;

    public bool IsSubscribable { get; set; }

    public bool IsSubscribed { get; set; }

    public string SubscriptionTitle { get; set; } = String.Empty;

    public string SubscriptionLabel { get; set; } = String.Empty;

    /// <summary>
    /// A copy of the report that downloads with the suffix and parameters; null stays null.
    /// </summary>
    public static Report? MakeDownloadable(Report? report, string? suffix, IEnumerable<RenderNameValue>? parameters)
    {
        if (report == null)
        {
            return null;
        }

        // MemberwiseClone makes a shallow copy: the copy shares the original's strings and
        // Parameters sequence until the lines below reassign them, and the original is never
        // modified.
        var copy = (Report)report.MemberwiseClone();
        // A null suffix becomes an empty string, so FileNameSuffix is never null.
        copy.FileNameSuffix = suffix ?? String.Empty;
        // The original's parameters are always replaced: a null argument yields an empty sequence
        // rather than the report's own parameters.
        copy.Parameters = parameters ?? Enumerable.Empty<RenderNameValue>();
        return copy;
    }
}
