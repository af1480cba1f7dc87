/*
 * Plain data holders with no behaviour beyond property get and set: a company, its contacts and
 * sites, a site's attributes and detailed ratings, stored documents, reports, and what is rendered
 * and returned. SiteDetail extends Site, so a detail row also carries every basic site field. Site
 * nests a whole Contact, and RenderContext carries its parameters as name and value pairs.
 */
namespace DraveRa.Core.DataTransfers;

// Rows of the data API's company, contact, site and report tables.

public class Company
{
    public string Id { get; set; }
    public string RefId { get; set; }
    public string Name { get; set; }
    public DateTimeOffset CreatedOn { get; set; }
    public bool IsShared { get; set; }
    public bool IsRiskShared { get; set; }
    /// <summary>
    /// SharedOn, IsCompleted and SubmittedOn are nullable, so an unset value stays null instead of
    /// a default date or false; read them through HasValue.
    /// </summary>
    public DateTimeOffset? SharedOn { get; set; }
    public string SharedBy { get; set; }
    public bool? IsCompleted { get; set; }
    public DateTimeOffset? SubmittedOn { get; set; }
    public string SubmittedBy { get; set; }
    public string CompletionStatus { get; set; }
    public string AssessmentStatus { get; set; }
    public string MitigationStatus { get; set; }
}

public class Contact
{
    public string Id { get; set; }
    public DateTimeOffset CreatedOn { get; set; }
    public string CompanyId { get; set; }
    public string CompanyName { get; set; }
    public bool IsInternal { get; set; }
    public bool IsActiveUser { get; set; }
    public bool IsProgramManager { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    /// <summary>
    /// FullName and PhoneNumber are stored beside their parts; nothing here builds them from
    /// FirstName, LastName or the phone fields, so changing a part leaves them as they were.
    /// </summary>
    public string FullName { get; set; }
    public string JobTitle { get; set; }
    public string EmailAddress { get; set; }
    public string PhoneCountryCode { get; set; }
    public string PhoneLocalNumber { get; set; }
    public string PhoneNumber { get; set; }
    public string PhoneExtension { get; set; }
}

public class Site
{
    public string Id { get; set; }
    public string CompanyId { get; set; }
    public string CompanyName { get; set; }
    public bool IsSubtier { get; set; }
    public bool IsInternal { get; set; }
    public long ImpactRank { get; set; }
    public string RefId { get; set; }
    public string Category { get; set; }
    public string Name { get; set; }
    public string SubtierName { get; set; }
    public string AddressLine { get; set; }
    public string City { get; set; }
    public string StateProvince { get; set; }
    public string PostalCode { get; set; }
    public string Country { get; set; }
    /// <summary>
    /// Holds a whole Contact object, not a contact id.
    /// </summary>
    public Contact Emergency { get; set; }
}

public class SiteAttribute
{
    public string Id { get; set; }
    public string SiteId { get; set; }
    /// <summary>
    /// Type and Value are a free string pair, tied to a site only through SiteId.
    /// </summary>
    public string Type { get; set; }
    public string Value { get; set; }
}

public class SiteDetail : Site
{
    public bool IsRiskShared { get; set; }
    public string TierId { get; set; }
    public string ImpactLabel { get; set; }
    /// <summary>
    /// Has no default, so it is null unless set.
    /// </summary>
    public IEnumerable<SiteAttribute> Attributes { get; set; }
    /// <summary>
    /// Rating, recovery, exposure and outage each have a rank field alongside a score, time, count
    /// or label.
    /// </summary>
    public long RatingRank { get; set; }
    public decimal RatingScore { get; set; }
    public string RatingLabel { get; set; }
    public long RecoveryRank { get; set; }
    public decimal RecoveryTime { get; set; }
    public long ExposureRank { get; set; }
    public decimal EventsRank { get; set; }
    public long EventsCount { get; set; }
    public string ExposureLabel { get; set; }
    public long OutageRank { get; set; }
    public decimal OutageScore { get; set; }
    public string OutageLabel { get; set; }
}

public class Document
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Format { get; set; }
}

public class Report
{
    public string Id { get; set; }
    public string Category { get; set; }
    public bool IsDetailed { get; set; }
    public string EntityRef { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public string FileName { get; set; }
    /// <summary>
    /// IsInteractive, IsSubscribable and IsSubscribed are plain flags; nothing here checks them
    /// against InteractiveUrl, InteractiveParameters or the subscription strings.
    /// </summary>
    public bool IsInteractive { get; set; }
    public string InteractiveUrl { get; set; }
    public string InteractiveParameters { get; set; }
    public bool IsSubscribable { get; set; }
    public bool IsSubscribed { get; set; }
    public string SubscriptionTitle { get; set; }
    public string SubscriptionLabel { get; set; }
}

/// <summary>
/// What the backend renders: a report by file name with its parameters, or a stored blob.
/// </summary>
public class RenderContext
{
    public string Name { get; set; }
    public string Format { get; set; }
    public string FileName { get; set; }
    /// <summary>
    /// FileNameSuffix and Container are separate strings; this class does not combine them with
    /// FileName.
    /// </summary>
    public string FileNameSuffix { get; set; }
    public string Container { get; set; }
    /// <summary>
    /// Name and value pairs, both strings; no default, so null unless set.
    /// </summary>
    public IEnumerable<RenderParameter> Parameters { get; set; }
}

public class RenderParameter
{
    public string Name { get; set; }
    public string Value { get; set; }
}

/// <summary>
/// A rendered file as the client received it; never sent.
/// </summary>
public class RenderContent
{
    public string FileName { get; set; }
    public string MediaType { get; set; }
    /// <summary>
    /// The whole file is held in memory as one byte array.
    /// </summary>
    public byte[] Content { get; set; }
}
