/*
 * Plain data holders for map rows: points with coordinates, areas as WKT text grouped for a
 * legend, per-area summaries and lines between two sites. GeoIncident and GeoSite extend
 * GeoEntity, GeoSite adding only a rank, and ForecastIncident adds nothing to GeoGroup.
 */
namespace DraveRa.Core.DataTransfers;

// Rows of the data API's map tables.

public class GeoEntity
{
    public string Id { get; set; }
    public decimal Latitude { get; set; }
    public decimal Longitude { get; set; }
    public string Category { get; set; }
    public string Attributes { get; set; }
}

public class GeoIncident : GeoEntity
{
}

public class GeoSite : GeoEntity
{
    public long Rank { get; set; }
}

public class GeoArea
{
    public string Id { get; set; }
    /// <summary>
    /// The shape stays as WKT text here; nothing in this class parses it.
    /// </summary>
    public string AreaWkt { get; set; }
    public long GroupId { get; set; }
}

/// <summary>
/// Areas with the legend label and title they are shown under.
/// </summary>
public class GeoGroup
{
    public IEnumerable<GeoArea> Areas { get; set; }
    public string Label { get; set; }
    public string Title { get; set; }
}

public class ForecastIncident : GeoGroup
{
}

public class GeoSummary
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Code { get; set; }
    /// <summary>
    /// Both values are nullable, each with its own title string.
    /// </summary>
    public decimal? Value1 { get; set; }
    public string Value1Title { get; set; }
    public decimal? Value2 { get; set; }
    public string Value2Title { get; set; }
}

public class SiteProximity
{
    public string Id { get; set; }
    public string FromId { get; set; }
    public string ToId { get; set; }
    public decimal FromLatitude { get; set; }
    public decimal FromLongitude { get; set; }
    public decimal ToLatitude { get; set; }
    public decimal ToLongitude { get; set; }
    /// <summary>
    /// Carries both ends' coordinates, so a line can be drawn without looking up either site.
    /// </summary>
    public decimal Distance { get; set; }
    public bool IsSubcontractor { get; set; }
    public string Category { get; set; }
    public string Attributes { get; set; }
}
