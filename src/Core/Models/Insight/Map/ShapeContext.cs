using DraveRa.Core.Views.Map.Google.Coordinates;

#nullable enable

namespace DraveRa.Core.Models.Insight.Map;

/// <summary>
/// What the map keeps for a shape it draws: the id of what it shows and the label its info box shows.
/// </summary>
public abstract class BaseShapeContext
{
    public string Id { get; protected init; } = String.Empty;

    public string Label { get; set; } = String.Empty;
}

/// <summary>
/// A shape context with the type of details its info box loads; Unknown shows the label.
/// </summary>
public abstract class ShapeContext : BaseShapeContext
{
    public abstract ShapeType Type { get; }
}

/// <summary>
/// A marker's context: where it stands and whether the user may drag it.
/// </summary>
public abstract class MarkerShapeContext : ShapeContext
{
    protected MarkerShapeContext(string id, LatLngLiteral position, bool draggable = false)
    {
        Id = id;
        Position = position;
        Draggable = draggable;
    }

    public LatLngLiteral Position { get; set; }

    public bool Draggable { get; }
}

/// <summary>
/// A search pin; the first one (order 0) is the centre, the others the edge or the corners.
/// </summary>
public class SearchMarkerContext(int order, LatLngLiteral position, bool draggable) : MarkerShapeContext(order.ToString(), position, draggable)
{
    public bool IsFirst => order == 0;

    public override ShapeType Type => ShapeType.Unknown;
}

public class EntityMarkerContext(string id, LatLngLiteral position) : MarkerShapeContext(id, position)
{
    public override ShapeType Type => ShapeType.Entity;
}

public class EventMarkerContext(string id, LatLngLiteral position) : MarkerShapeContext(id, position)
{
    public bool IsHistorical { get; set; }

    public override ShapeType Type => ShapeType.Incident;
}

public class SiteMarkerContext(string id, LatLngLiteral position) : MarkerShapeContext(id, position)
{
    /// <summary>Inside the search area.</summary>
    public bool IsFilteredById { get; set; }

    /// <summary>Passing the tag, tier and category filters.</summary>
    public bool IsFilteredByCategory { get; set; }

    /// <summary>The pin's look for the filters: default, filtered or inactive.</summary>
    public string Asset { get; private set; } = String.Empty;

    public void Icon(string asset) => Asset = asset;

    public override ShapeType Type => ShapeType.Site;
}

/// <summary>
/// The search circle or free shape; Distance is the circle's radius in metres.
/// </summary>
public class SearchShapeContext : ShapeContext
{
    public double? Distance { get; set; }

    public override ShapeType Type => ShapeType.Unknown;
}

/// <summary>
/// A relationship line from one site to another.
/// </summary>
public class ProximityLineContext : ShapeContext
{
    public ProximityLineContext(string fromId, string toId)
    {
        Id = $"{fromId}:{toId}";
        FromId = fromId;
        ToId = toId;
    }

    public string FromId { get; }

    public string ToId { get; }

    public override ShapeType Type => ShapeType.Unknown;
}

public class ForecastPolygonContext : ShapeContext
{
    public ForecastPolygonContext(string id) => Id = id;

    public override ShapeType Type => ShapeType.Forecast;
}

/// <summary>
/// An area; Measure is the layer it belongs to, whose summary its info box shows.
/// </summary>
public class AreaPolygonContext : ShapeContext
{
    public AreaPolygonContext(string id) => Id = id;

    public Measures Measure { get; set; }

    public override ShapeType Type => ShapeType.Area;
}
