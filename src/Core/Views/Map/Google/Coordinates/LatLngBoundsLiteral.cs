namespace DraveRa.Core.Views.Map.Google.Coordinates;

/// <summary>A latitude and longitude box; empty while its south lies above its north.</summary>
public class LatLngBoundsLiteral
{
    public LatLngBoundsLiteral()
    {
    }

    /// <summary>The box of one position, or an empty box for none.</summary>
    public LatLngBoundsLiteral(LatLngLiteral? position)
    {
        (North, South, East, West) = position is null ? (-90, 90, -180, 180) : (position.Lat, position.Lat, position.Lng, position.Lng);
    }

    public double North { get; set; }

    public double South { get; set; }

    public double East { get; set; }

    public double West { get; set; }

    public void Extend(LatLngLiteral position)
    {
        North = Math.Max(North, position.Lat);
        South = Math.Min(South, position.Lat);
        East = Math.Max(East, position.Lng);
        West = Math.Min(West, position.Lng);
    }

    public bool IsEmpty() => South > North;
}
