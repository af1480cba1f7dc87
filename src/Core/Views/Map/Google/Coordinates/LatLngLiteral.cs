namespace DraveRa.Core.Views.Map.Google.Coordinates;

/// <summary>
/// A position in degrees, as the map script takes it.
/// </summary>
public class LatLngLiteral
{
    public double Lat { get; set; }

    public double Lng { get; set; }
}
