using DraveRa.Core.Views.Map.Google.Coordinates;
using DraveRa.Core.Views.Map.Google.Drawing;

namespace DraveRa.Core.Views.Map.Google.MarkerClusterer;

/// <summary>Groups the markers given to it that lie close together on the map into counted cluster icons.</summary>
public sealed class MarkerClusterer : JsObjectRef
{
    public static Task<MarkerClusterer> CreateAsync(GoogleMap map, MarkerClustererOptions options, IEnumerable<Marker>? markers = null) =>
        CreateAsync<MarkerClusterer>(map.JsRuntime, "MarkerClusterer", map.InteropObject, (markers ?? []).ToArray(), options);

    /// <summary>Listens to "click", "mouseover" or "mouseout" on a cluster.</summary>
    public Task AddClusterListener(string name, Func<ClusterEvent, Task> handler) => AddListener(name, handler);

    public Task ClearMarkers() => Invoke("clearMarkers");

    public Task AddMarkersFromList<T>(Dictionary<string, MarkerListable<T>> markers, bool noDraw) =>
        Invoke("addMarkers", markers.Values.ToArray(), noDraw);

    public Task Repaint() => Invoke("repaint");
}

public class MarkerClustererOptions
{
    public bool? AverageCenter { get; set; }
    public string? ClusterClass { get; set; }
    public bool? IgnoreHidden { get; set; }
    /// <summary>With Styles unset, the icons are ImagePath + n + "." + ImageExtension for n = 1, 2 ..., sized by ImageSizes.</summary>
    public string? ImageExtension { get; set; }
    public string? ImagePath { get; set; }
    public int[]? ImageSizes { get; set; }
    /// <summary>Above this zoom no markers are clustered.</summary>
    public int? MaxZoom { get; set; }
    public int? MinimumClusterSize { get; set; }
    /// <summary>The icons by cluster size: the n-th for counts of n digits.</summary>
    public ClusterIconStyle[]? Styles { get; set; }
    public bool? ZoomOnClick { get; set; }
}

public class ClusterIconStyle
{
    /// <summary>Offsets in pixels of the count and of the icon's anchor.</summary>
    public int[]? AnchorIcon { get; set; }
    public int[]? AnchorText { get; set; }
    public int Height { get; set; }
    public string? TextColor { get; set; }
    public int? TextSize { get; set; }
    public string Url { get; set; } = string.Empty;
    public int Width { get; set; }

    /// <summary>The style with the count's colour and size filled where unset.</summary>
    public static ClusterIconStyle DefaultStyle(ClusterIconStyle style)
    {
        style.TextColor ??= "#FFFFFF";
        style.TextSize ??= 11;
        return style;
    }
}

/// <summary>A cluster that an event happened on.</summary>
public class ClusterEvent
{
    public LatLngBoundsLiteral Bounds { get; set; } = new();
    public LatLngLiteral Center { get; set; } = new();
    public int Size { get; set; }

    /// <summary>As MouseEvent.Stop: the script does not hand cluster events on to the map.</summary>
    public Task Stop() => Task.CompletedTask;
}
