// Stand-in for the Wkx library (not on NuGet): the members the map calls, handing WKT on to NetTopologySuite.
using NetTopologySuite.IO;
using Nts = NetTopologySuite.Geometries;

namespace Wkx;

/// <summary>
/// Geometries are rebuilt from NetTopologySuite objects on reading and converted back into them on
/// writing, so the WKT text passes through NetTopologySuite both ways.
/// </summary>
public enum GeometryType { Point = 1, LineString, Polygon, MultiPolygon = 6 }

/// <summary>A text or binary format a geometry is read from and written to.</summary>
public interface IGeometrySerializer { }

/// <summary>Well-known text.</summary>
public sealed class WktSerializer : IGeometrySerializer { }

public abstract class Geometry
{
    public abstract GeometryType GeometryType { get; }

    /// <summary>Reads a POINT, LINESTRING, POLYGON or MULTIPOLYGON; other kinds are not supported.</summary>
    public static Geometry Deserialize<T>(string value) where T : IGeometrySerializer => From(new WKTReader().Read(value));

    public string SerializeString<T>() where T : IGeometrySerializer => new WKTWriter().Write(ToNts());

    internal abstract Nts.Geometry ToNts();

    internal static Nts.Coordinate[] Coordinates(IEnumerable<Point> points) =>
        points.Select(p => new Nts.Coordinate(p.X.GetValueOrDefault(), p.Y.GetValueOrDefault())).ToArray();

    private static List<Point> Points(Nts.Geometry g) => g.Coordinates.Select(c => new Point(c.X, c.Y)).ToList();

    /// <summary>
    /// Only the shell is kept, so the holes of a WKT polygon are dropped and never written back,
    /// unlike Wkx, whose polygons keep their interior rings.
    /// </summary>
    private static Polygon Polygon(Nts.Polygon p) => new(Points(p.Shell));

    private static Geometry From(Nts.Geometry g) => g switch
    {
        Nts.Point p => new Point(p.X, p.Y),
        Nts.LineString l => new LineString(Points(l)),
        Nts.Polygon p => Polygon(p),
        Nts.MultiPolygon m => new MultiPolygon(m.Geometries.Cast<Nts.Polygon>().Select(Polygon)),
        _ => throw new NotSupportedException($"{g.GeometryType} is not supported")
    };
}

public class Point : Geometry
{
    public Point(double x, double y)
    {
        X = x;
        Y = y;
    }

    public double? X { get; }

    public double? Y { get; }

    public override GeometryType GeometryType => GeometryType.Point;

    internal override Nts.Geometry ToNts() => Nts.GeometryFactory.Default.CreatePoint(Coordinates([this])[0]);
}

public class LineString : Geometry
{
    public LineString(IEnumerable<Point> points) => Points = points.ToList();

    public List<Point> Points { get; }

    public override GeometryType GeometryType => GeometryType.LineString;

    internal override Nts.Geometry ToNts() => Nts.GeometryFactory.Default.CreateLineString(Coordinates(Points));
}

public class LinearRing : LineString
{
    public LinearRing(IEnumerable<Point> points) : base(points) { }

    internal override Nts.Geometry ToNts() => Nts.GeometryFactory.Default.CreateLinearRing(Coordinates(Points));
}

/// <summary>A polygon by its exterior ring; the points must close the ring.</summary>
public class Polygon : Geometry
{
    public Polygon(IEnumerable<Point> exteriorRing) => ExteriorRing = new LinearRing(exteriorRing);

    public LinearRing ExteriorRing { get; }

    public override GeometryType GeometryType => GeometryType.Polygon;

    internal override Nts.Geometry ToNts() => Nts.GeometryFactory.Default.CreatePolygon(Coordinates(ExteriorRing.Points));
}

public class MultiPolygon : Geometry
{
    public MultiPolygon(IEnumerable<Polygon> polygons) => Geometries = polygons.ToList();

    public List<Polygon> Geometries { get; }

    public override GeometryType GeometryType => GeometryType.MultiPolygon;

    internal override Nts.Geometry ToNts() =>
        Nts.GeometryFactory.Default.CreateMultiPolygon(Geometries.Select(p => (Nts.Polygon)p.ToNts()).ToArray());
}
