/*
 * Plain data holders for incidents, forecasts, stories and the relevance feedback a user gives on
 * a story. Forecast extends Incident with nothing added, so both have the same fields.
 */
namespace DraveRa.Core.DataTransfers;

// Rows of the data API's incident, forecast and story tables.

public class Incident
{
    public string Id { get; set; }
    public string Title { get; set; }
    public string Category { get; set; }
    public string Attributes { get; set; }
    public string Location { get; set; }
    public string Link { get; set; }
    public DateTimeOffset CreatedOn { get; set; }
    public int TotalSites { get; set; }
    public int ImpactedSites { get; set; }
    public decimal Latitude { get; set; }
    public decimal Longitude { get; set; }
    /// <summary>
    /// A short, so it ranges from -32768 to 32767.
    /// </summary>
    public short Radius { get; set; }
}

public class Forecast : Incident
{
}

public class Story
{
    public string Id { get; set; }
    public string EntityId { get; set; }
    public int Group { get; set; }
    public string Title { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string Excerpt { get; set; }
    public string Link { get; set; }
    public string ImageLink { get; set; }
    public string Tags { get; set; }
    public int Severity { get; set; }
    public DateTimeOffset CreatedOn { get; set; }
    /// <summary>
    /// Nullable, so no answer stays null, unlike the two counts beside it.
    /// </summary>
    public bool? IsRelevant { get; set; }
    public int RelevantCount { get; set; }
    public int IrrelevantCount { get; set; }
    public string Category { get; set; }
    public string Attributes { get; set; }
}

public class StoryFeedback
{
    /// <summary>
    /// Feedback names its target as EventId, paired with a plain true or false.
    /// </summary>
    public string EventId { get; set; }
    public bool IsRelevant { get; set; }
}
