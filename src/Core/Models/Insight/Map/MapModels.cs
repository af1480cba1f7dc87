using DraveRa.Core.Utility;

#nullable enable

namespace DraveRa.Core.Models.Insight.Map;

/// <summary>
/// A pin on the map: an entity, incident or site.
/// </summary>
public class MapPoint : BaseAttributeModel
{
    public string Id { get; set; } = String.Empty;

    public bool IsValid => Identifiers.IsValid(Id);

    public double Latitude { get; set; }

    public double Longitude { get; set; }

    public long Rank { get; set; }
}

/// <summary>
/// A relationship line between two sites; Distance is in miles.
/// </summary>
public class MapLine : BaseAttributeModel
{
    public string Id { get; set; } = String.Empty;

    public string FromId { get; set; } = String.Empty;

    public string ToId { get; set; } = String.Empty;

    public double FromLatitude { get; set; }

    public double FromLongitude { get; set; }

    public double ToLatitude { get; set; }

    public double ToLongitude { get; set; }

    public double Distance { get; set; }

    public bool IsSubcontractor { get; set; }

    public ShapeStyle Style { get; set; } = new();
}

/// <summary>
/// An area given as WKT, with the 1-based style group it is drawn with.
/// </summary>
public class MapArea
{
    public string Id { get; set; } = String.Empty;

    public string AreaWkt { get; set; } = String.Empty;

    public long GroupId { get; set; }

    /// <summary>The parsed AreaWkt, set when the area is drawn.</summary>
    public Wkx.Geometry? Geometry { get; set; }

    public ShapeStyle Style { get; set; } = new();
}

public class AreaGroup
{
    public IEnumerable<MapArea> Areas { get; set; } = Enumerable.Empty<MapArea>();

    public string Label { get; set; } = String.Empty;

    public string Title { get; set; } = String.Empty;
}

public class AreaSummary
{
    public string Id { get; set; } = String.Empty;

    public bool IsValid => !String.IsNullOrWhiteSpace(Id);

    public string Name { get; set; } = String.Empty;

    public string Code { get; set; } = String.Empty;

    public decimal? Value1 { get; set; }

    public string Value1Title { get; set; } = String.Empty;

    public decimal? Value2 { get; set; }

    public string Value2Title { get; set; } = String.Empty;
}

/// <summary>
/// How a shape is drawn: its colour, line width, fill opacity and line opacity.
/// </summary>
public class ShapeStyle
{
    public string Color { get; set; } = String.Empty;

    public int Width { get; set; }

    public float Opacity { get; set; }

    public float StrokeOpacity { get; set; }

    public string FillColorRGBA => Rgba(Opacity);

    public string StrokeColorRGBA => Rgba(StrokeOpacity);

    /// <summary>"#RRGGBB" with the opacity as a CSS colour, e.g. "rgba(28,101,246,0.1)".</summary>
    private string Rgba(float opacity)
    {
        var rgb = Convert.FromHexString(Color.TrimStart('#'));
        if (rgb.Length < 3) return Color;
        return FormattableString.Invariant($"rgba({rgb[0]},{rgb[1]},{rgb[2]},{opacity})");
    }
}

/// <summary>
/// The map's legend: a title over one coloured cell per area group.
/// </summary>
public class MapLegend
{
    public string Title { get; set; } = String.Empty;

    public IEnumerable<MapLegendCell> Cells { get; set; } = Enumerable.Empty<MapLegendCell>();
}

public class MapLegendCell
{
    public string Label { get; set; } = String.Empty;

    public string BackgroundColor { get; set; } = String.Empty;

    public string BorderColor { get; set; } = String.Empty;
}
