namespace DraveRa.Core.Views.Map.Google.Coordinates;

/// <summary>World coordinates of the map's projection.</summary>
public class Point
{
    public double X { get; set; }

    public double Y { get; set; }
}
