using DraveRa.Core.Utility;
using System.Globalization;

#nullable enable

namespace DraveRa.Core.Models.Insight;

/// <summary>
/// A news story with the user's relevance feedback and the feedback counts.
/// </summary>
public class Story : BaseAttributeModel
{
    public string Id { get; set; } = String.Empty;

    public string EntityId { get; set; } = String.Empty;

    public int Group { get; set; }

    public string Title { get; set; } = String.Empty;

    public string Name { get; set; } = String.Empty;

    public string Description { get; set; } = String.Empty;

    public string Excerpt { get; set; } = String.Empty;

    public string Link { get; set; } = String.Empty;

    public string ImageLink { get; set; } = String.Empty;

    public string Tags { get; set; } = String.Empty;

    /// <summary>
    /// 1 is high, 2 medium, 3 low.
    /// </summary>
    public int Severity { get; set; }

    public DateTimeOffset CreatedOn { get; set; }

    /// <summary>
    /// The user's own feedback; null while the user has given none.
    /// </summary>
    public bool? IsRelevant { get; set; }

    public int RelevantCount { get; set; }

    public int IrrelevantCount { get; set; }

    public bool HasFeedbacked => IsRelevant.HasValue;

    public bool IsRelevantOrIrrelevant => IsRelevant.GetValueOrDefault();

    public string RelevantLabel => $"({RelevantCount})";

    public string IrrelevantLabel => $"({IrrelevantCount})";

    public string CreatedOnLabel => CreatedOn.ToString("dd MMM yyyy", CultureInfo.CurrentCulture);

    public string TitleCreated => $"{Title} ({CreatedOnLabel})";

    public bool IsValid => Identifiers.IsValid(Id);

    public bool IsDefined => !String.IsNullOrWhiteSpace(Link);
}
