/*
 * Holds the signed-in user's profile as plain data: ids, role and feature flags, the user's
 * domains, the training resource, and the entity and property names the dashboards show. Every
 * string starts empty and Domains starts as an empty sequence, so a fresh profile holds no nulls.
 */
using DraveRa.Core.Utility;

#nullable enable

namespace DraveRa.Core.Models.Insight;

/// <summary>
/// The signed-in user's profile: features, roles and the names the dashboards use.
/// </summary>
public class UserProfile
{
    /// <summary>
    /// A profile with every flag false and an empty Id, so IsValid is false for it.
    /// </summary>
    public static UserProfile Empty() => new();

    /// <summary>
    /// True only when Id parses as a GUID that is not Guid.Empty, as Identifiers.IsValid checks.
    /// </summary>
    public bool IsValid => Identifiers.IsValid(Id);

    public string Id { get; set; } = String.Empty;

    public string ContactId { get; set; } = String.Empty;

    public string CompanyId { get; set; } = String.Empty;

    public bool IsAdministrator { get; set; }

    public int FilterGroup { get; set; }

    public bool IsUpgradeable { get; set; }

    public IEnumerable<Domain> Domains { get; set; } = Enumerable.Empty<Domain>();

    public bool IsCompanySignupable { get; set; }

    public string PrimaryEntity { get; set; } = String.Empty;

    public string PrimaryEntities { get; set; } = String.Empty;

    public string ActivityProperty { get; set; } = String.Empty;

    public string CommodityProperty { get; set; } = String.Empty;

    public string DivisionProperty { get; set; } = String.Empty;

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

    public string TrainingResourceId { get; set; } = String.Empty;

    public string TrainingResourceLink { get; set; } = String.Empty;
}
