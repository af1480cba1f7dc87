namespace DraveRa.Core.Views.Map.Google.Coordinates;

/// <summary>
/// A position in degrees, as the map script takes it. Equal positions are equal values, so a
/// position read back from the script matches the one sent.
/// </summary>
public record LatLngLiteral
{
    public LatLngLiteral()
    {
    }

    public LatLngLiteral(double lat, double lng)
    {
        Lat = lat;
        Lng = lng;
    }

    public double Lat { get; set; }

    public double Lng { get; set; }
}
