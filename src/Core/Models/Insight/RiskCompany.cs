using DraveRa.Core.Utility;

#nullable enable

namespace DraveRa.Core.Models.Insight;

/// <summary>
/// A company with its severity per risk: each property after Name is named as a Risk.Code.
/// </summary>
public class RiskCompany
{
    public string Id { get; set; } = String.Empty;

    public string Name { get; set; } = String.Empty;

    public int? BCP { get; set; }

    public int? Financial { get; set; }

    public int? GeoPolitical { get; set; }

    public int? NaturalDisaster { get; set; }

    public int? Outage { get; set; }

    public bool IsValid => Identifiers.IsValid(Id);
}
