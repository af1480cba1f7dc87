using DraveRa.Core.Utility;

#nullable enable

namespace DraveRa.Core.Models.Insight;

/// <summary>
/// A current incident or forecast as listed on the respond page; Group names which of the two.
/// </summary>
public class Disaster : BaseAttributeModel
{
    public string Id { get; set; } = String.Empty;

    public string Group { get; set; } = String.Empty;

    public string Title { get; set; } = String.Empty;

    public bool IsForecast { get; set; }

    public DateTimeOffset CreatedOn { get; set; }

    public string Location { get; set; } = String.Empty;

    public string Link { get; set; } = String.Empty;

    public double Latitude { get; set; }

    public double Longitude { get; set; }

    /// <summary>
    /// In miles; 0 takes the map's default radius.
    /// </summary>
    public short Radius { get; set; }

    public int TotalSites { get; set; }

    public int ImpactedSites { get; set; }

    public bool IsImpacted => ImpactedSites > 0;

    public bool IsValid => Identifiers.IsValid(Id);

    public bool IsDefined => !String.IsNullOrWhiteSpace(Link);

    /// <summary>
    /// Disasters are the same when their ids are, so one listed as an incident and as a forecast
    /// shows once.
    /// </summary>
    public override bool Equals(object? obj) => obj is Disaster other && Id == other.Id;

    public override int GetHashCode() => Id.GetHashCode();
}

public class Incident : Disaster
{
}

public class Forecast : Disaster
{
}
