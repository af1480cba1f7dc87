namespace DraveRa.Core.Utility;

/// <summary>
/// Distances, offsets and curves on a spherical earth of mean radius 6,371,008.8 m; positions are
/// (latitude, longitude) in degrees and headings in degrees clockwise from north.
/// </summary>
public static class Spherical
{
    public enum DistanceUnit { Meter, Kilometer, Mile }

    private const double EarthRadius = 6371008.8;

    private static double Meters(DistanceUnit unit) => unit switch
    {
        DistanceUnit.Kilometer => 1000,
        DistanceUnit.Mile => 1609.344,
        _ => 1
    };

    private static double Rad(double degrees) => degrees * Math.PI / 180;

    private static double Deg(double radians) => radians * 180 / Math.PI;

    public static double ConvertDistance(double distance, DistanceUnit from, DistanceUnit to, int precision = 15) =>
        Math.Round(distance * Meters(from) / Meters(to), precision);

    public static double ComputeDistanceBetween((double Lat, double Lng) from, (double Lat, double Lng) to, DistanceUnit unit = DistanceUnit.Meter)
    {
        var h = Math.Pow(Math.Sin(Rad(to.Lat - from.Lat) / 2), 2) +
                Math.Cos(Rad(from.Lat)) * Math.Cos(Rad(to.Lat)) * Math.Pow(Math.Sin(Rad(to.Lng - from.Lng) / 2), 2);
        return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(h))) / Meters(unit);
    }

    /// <summary>The position the distance in metres away from the start along the heading.</summary>
    public static (double Lat, double Lng) ComputeOffset((double Lat, double Lng) from, double distance, double heading, int precision = 15)
    {
        double d = distance / EarthRadius, h = Rad(heading), lat = Rad(from.Lat);
        var lat2 = Math.Asin(Math.Sin(lat) * Math.Cos(d) + Math.Cos(lat) * Math.Sin(d) * Math.Cos(h));
        var lng2 = Rad(from.Lng) + Math.Atan2(Math.Sin(h) * Math.Sin(d) * Math.Cos(lat), Math.Cos(d) - Math.Sin(lat) * Math.Sin(lat2));
        return (Math.Round(Deg(lat2), precision), Math.Round((Deg(lng2) + 540) % 360 - 180, precision));
    }

    /// <summary>The centre of the positions, taken as the mean of their unit vectors.</summary>
    public static (double Lat, double Lng) ComputeCentroid(IEnumerable<(double Lat, double Lng)> positions)
    {
        double x = 0, y = 0, z = 0;
        foreach (var (lat, lng) in positions)
        {
            x += Math.Cos(Rad(lat)) * Math.Cos(Rad(lng));
            y += Math.Cos(Rad(lat)) * Math.Sin(Rad(lng));
            z += Math.Sin(Rad(lat));
        }
        return (Deg(Math.Atan2(z, Math.Sqrt(x * x + y * y))), Deg(Math.Atan2(y, x)));
    }

    /// <summary>
    /// A quadratic curve from one position to the other, bowed to the left by a fifth of its
    /// length; a longer distance (in miles) gets more points, from 9 to 33.
    /// </summary>
    public static IEnumerable<(double Latitude, double Longitude)> BezierCurve((double Lat, double Lng) from, (double Lat, double Lng) to, double distance)
    {
        var steps = (int)Math.Clamp(8 + distance / 100, 8, 32);
        double midLat = (from.Lat + to.Lat) / 2, midLng = (from.Lng + to.Lng) / 2;
        double controlLat = midLat + (to.Lng - from.Lng) / 5, controlLng = midLng - (to.Lat - from.Lat) / 5;
        for (int i = 0; i <= steps; i++)
        {
            double t = (double)i / steps, a = (1 - t) * (1 - t), b = 2 * (1 - t) * t, c = t * t;
            yield return (a * from.Lat + b * controlLat + c * to.Lat, a * from.Lng + b * controlLng + c * to.Lng);
        }
    }
}
