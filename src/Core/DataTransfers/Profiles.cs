/*
 * Plain data holders for the signed-in user: profile and feature flags, licence and terms texts to
 * show, saved filters, site filters, activity log entries and a request to add a contact. No type
 * here has behaviour or defaults; every member is a property.
 */
namespace DraveRa.Core.DataTransfers;

// Rows of the data API's user tables, as the backend sends and takes them.

public class UserProfile
{
    public string Id { get; set; }
    public string ContactId { get; set; }
    public string CompanyId { get; set; }
    public bool IsAdministrator { get; set; }
    /// <summary>
    /// An int, not the FilterGroup enum, so nothing here limits its range.
    /// </summary>
    public int FilterGroup { get; set; }
    public bool IsUpgradeable { get; set; }
    /// <summary>
    /// Null unless set, as no default is given.
    /// </summary>
    public IEnumerable<Domain> Domains { get; set; }
    public bool IsCompanySignupable { get; set; }
    public string PrimaryEntity { get; set; }
    /// <summary>
    /// A single string beside PrimaryEntity; no split or parse of it is done here.
    /// </summary>
    public string PrimaryEntities { get; set; }
    public string ActivityProperty { get; set; }
    public string CommodityProperty { get; set; }
    public string DivisionProperty { get; set; }
    /// <summary>
    /// Each feature flag is a separate bool, false unless set.
    /// </summary>
    public bool IsPreventFeatureAvailable { get; set; }
    public bool IsCrisesFeatureAvailable { get; set; }
    public bool IsFinancialFeatureAvailable { get; set; }
    public bool IsLocalDirectory { get; set; }
    public bool IsPartsAvailable { get; set; }
    public bool IsProgramManager { get; set; }
    public bool IsMember { get; set; }
    public bool IsSupportAccount { get; set; }
    public bool HasFirstLogIn { get; set; }
    public bool IsBcmSurveyAvailable { get; set; }
    public bool IsCrisesImpactAvailable { get; set; }
    public string TrainingResourceId { get; set; }
    public string TrainingResourceLink { get; set; }
}

public class Domain
{
    public string Id { get; set; }
    public bool IsTrusted { get; set; }
}

public class UserLicense
{
    public string Id { get; set; }
    /// <summary>
    /// The four Reqiured flags are separate bools; the texts below come as content and id, some
    /// with a link, and UpgradeMessageContent has neither.
    /// </summary>
    public bool IsAcceptanceReqiured { get; set; }
    public bool IsQuickStartReqiured { get; set; }
    public bool IsUpgradeNoteReqiured { get; set; }
    public bool IsUpgradeTermsReqiured { get; set; }
    public string PreventionTermsContent { get; set; }
    public string PreventionTermsLink { get; set; }
    public string PreventionTermsId { get; set; }
    public string QuickStartTermsContent { get; set; }
    public string QuickStartTermsId { get; set; }
    public string UpgradeNoteContent { get; set; }
    public string UpgradeNoteId { get; set; }
    public string UpgradeTermsContent { get; set; }
    public string UpgradeTermsLink { get; set; }
    public string UpgradeTermsId { get; set; }
    public string UpgradeMessageContent { get; set; }
}

public class UserFilter
{
    public string Id { get; set; }
    public string ContactId { get; set; }
    public int Group { get; set; }
    public string Name { get; set; }
    public string Category { get; set; }
    public bool IsSelected { get; set; }
    public int Value { get; set; }
    public string Text { get; set; }
}

public class SiteFilter
{
    public string Id { get; set; }
    public string SiteId { get; set; }
    public string Name { get; set; }
    public int Value { get; set; }
    public string Text { get; set; }
    public string Category { get; set; }
}

public class UserLog
{
    /// <summary>
    /// TypeId is an int and Parameters a single string, so any structure inside it is up to the
    /// caller.
    /// </summary>
    public int TypeId { get; set; }
    public string Entry { get; set; }
    public string Parameters { get; set; }
    public bool IsMobile { get; set; }
}

public class ContactRequest
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string CompanyName { get; set; }
    public string ReferencedBy { get; set; }
    public bool DoCreateUser { get; set; }
    /// <summary>
    /// Version is a byte array carried as is; nothing here reads it.
    /// </summary>
    public byte[] Version { get; set; }
}
