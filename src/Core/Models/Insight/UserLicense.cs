/*
 * Holds the licence state read for the signed-in user: four flags saying which steps still wait
 * for the user, and for each step the content, link and id to show. Every string starts empty.
 */
#nullable enable

namespace DraveRa.Core.Models.Insight;

/// <summary>
/// The user's licence: the steps still to acknowledge and the texts shown for them.
/// </summary>
public class UserLicense
{
    /// <summary>
    /// A fresh licence with every flag false and every text empty, so no step is pending.
    /// </summary>
    public static UserLicense Empty() => new();

    public string Id { get; set; } = String.Empty;

    public bool IsAcceptanceReqiured { get; set; }

    public bool IsQuickStartReqiured { get; set; }

    public bool IsUpgradeNoteReqiured { get; set; }

    public bool IsUpgradeTermsReqiured { get; set; }

    public string PreventionTermsContent { get; set; } = String.Empty;

    public string PreventionTermsLink { get; set; } = String.Empty;

    public string PreventionTermsId { get; set; } = String.Empty;

    public string QuickStartTermsContent { get; set; } = String.Empty;

    public string QuickStartTermsId { get; set; } = String.Empty;

    public string UpgradeNoteContent { get; set; } = String.Empty;

    public string UpgradeNoteId { get; set; } = String.Empty;

    public string UpgradeTermsContent { get; set; } = String.Empty;

    public string UpgradeTermsLink { get; set; } = String.Empty;

    public string UpgradeTermsId { get; set; } = String.Empty;

    public string UpgradeMessageContent { get; set; } = String.Empty;
}
