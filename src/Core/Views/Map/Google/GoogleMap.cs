/*
 * Hosts the map in a Blazor component and wraps the script's map object for .NET callers.
 * GoogleMap renders a sized div and, on its first render only, asks the bridge to load the map
 * script, then creates a Map bound to that div and raises OnAfterInit. Map sends each call through
 * JsObjectRef: Call runs a bridge function keyed by the map's Guid, while Invoke runs a method on
 * the script object itself. MapOptions and the style classes are plain data serialized on the way
 * out, and GoogleMapStyleBuilder collects style rules into the sequence that MapOptions.Styles
 * takes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using DraveRa.Core.Views.Map.Google.Controls;
using DraveRa.Core.Views.Map.Google.Coordinates;

namespace DraveRa.Core.Views.Map.Google;

/// <summary>
/// The map's div. After the first render it loads the map script from the address in the setting
/// LicenseConfiguration:GoogleMapScript (with its GoogleMapKey), creates the map in the div and
/// raises OnAfterInit with true.
/// </summary>
public class GoogleMap : ComponentBase
{
    /// <summary>
    /// Set by the reference capture during rendering, so it refers to the div only from
    /// OnAfterRenderAsync onward.
    /// </summary>
    private ElementReference element;

    [Inject] public IJSRuntime JsRuntime { get; set; } = default!;

    [Inject] private IConfiguration Configuration { get; set; } = default!;

    [Parameter] public string Id { get; set; } = string.Empty;

    [Parameter] public MapOptions Options { get; set; } = new();

    [Parameter] public string Height { get; set; } = "100%";

    [Parameter] public string Width { get; set; } = "100%";

    [Parameter] public EventCallback<bool> OnAfterInit { get; set; }

    /// <summary>
    /// Stays unset until the first render has created the map, so code that uses it should wait for
    /// OnAfterInit.
    /// </summary>
    public Map InteropObject { get; private set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", Id);
        builder.AddAttribute(2, "style", $"height: {Height}; width: {Width};");
        // JsObjectRef.Args passes this reference to the script unchanged, so the map is built
        // inside this exact div.
        builder.AddElementReferenceCapture(3, value => element = value);
        builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Later renders stop here, so a changed Options parameter never reaches the map by itself;
        // SetOptions applies changes after creation.
        if (!firstRender) return;
        // The key is escaped so that characters such as & or + in it cannot break the query
        // string; a missing key setting gives an empty key value.
        await JsRuntime.InvokeVoidAsync("MapsObjectManager.load",
            $"{Configuration["LicenseConfiguration:GoogleMapScript"]}?key={Uri.EscapeDataString(Configuration["LicenseConfiguration:GoogleMapKey"] ?? string.Empty)}&libraries=places");
        // Creation has to come after the load call, because the bridge builds a google.maps.Map,
        // which only the loaded script provides.
        InteropObject = await Map.CreateAsync(JsRuntime, element, Options);
        await OnAfterInit.InvokeAsync(true);
    }
}

/// <summary>The script's map.</summary>
public sealed class Map : JsObjectRef
{
    internal static Task<Map> CreateAsync(IJSRuntime js, ElementReference element, MapOptions options) =>
        CreateAsync<Map>(js, "google.maps.Map", element, options);

    /// <summary>
    /// This is a bridge function, not a method of the map, so it goes through Call with the Guid
    /// rather than through Invoke.
    /// </summary>
    public Task AddControl(ControlPosition position, ElementReference element) => Call("addControl", position, element);

    /// <summary>Shows or hides a control added at the position; a control shown not sticky hides itself after a while.</summary>
    public Task ToggleControl(ControlPosition position, ElementReference element, bool visible, bool isSticky = true) =>
        Call("toggleControl", position, element, visible, isSticky);

    /// <summary>
    /// Also a bridge function, so the answer comes from the bridge rather than from a method of the
    /// script's map.
    /// </summary>
    public Task<bool> IsFullScreen() => Call<bool>("isFullScreen");

    public Task<int> GetZoom() => Invoke<int>("getZoom");

    public Task SetZoom(int zoom) => Invoke("setZoom", zoom);

    public Task SetCenter(LatLngLiteral center) => Invoke("setCenter", center);

    /// <summary>
    /// The enum travels as a constant name: Hybrid is sent as {mapsConstant: "MapTypeId.HYBRID"},
    /// which the bridge resolves to the script's value.
    /// </summary>
    public Task SetMapTypeId(MapTypeId mapTypeId) => Invoke("setMapTypeId", mapTypeId);

    public Task<LatLngBoundsLiteral> GetBounds() => Invoke<LatLngBoundsLiteral>("getBounds");

    /// <summary>World coordinates of a position, as the map's projection gives them at zoom 0.</summary>
    public Task<Point> FromLatLngToPoint(LatLngLiteral position) => Call<Point>("fromLatLngToPoint", position);

    public Task<LatLngLiteral> FromPointToLatLng(Point point) => Call<LatLngLiteral>("fromPointToLatLng", point);

    public Task SetOptions(MapOptions options) => Invoke("setOptions", options);

    /// <summary>
    /// Both arguments are serialized in camelCase, so the padding arrives as {top, right, bottom,
    /// left}.
    /// </summary>
    public Task FitBounds(LatLngBoundsLiteral bounds, Padding padding) => Invoke("fitBounds", bounds, padding);
}

/// <summary>Options of the map; unset ones keep the map's own.</summary>
public class MapOptions
{
    public LatLngLiteral? Center { get; set; }
    public bool? ClickableIcons { get; set; }
    public bool? DisableDefaultUI { get; set; }
    public string? DraggableCursor { get; set; }
    public bool? FullscreenControl { get; set; }
    public string? GestureHandling { get; set; }
    public bool? MapTypeControl { get; set; }
    /// <summary>
    /// A null value is left out of the JSON, so the map keeps its current type.
    /// </summary>
    public MapTypeId? MapTypeId { get; set; }
    public int? MaxZoom { get; set; }
    public int? MinZoom { get; set; }
    public MapRestriction? Restriction { get; set; }
    public bool? RotateControl { get; set; }
    public bool? ScaleControl { get; set; }
    public bool? StreetViewControl { get; set; }
    public IEnumerable<MapTypeStyle>? Styles { get; set; }
    public int? Zoom { get; set; }
    public bool? ZoomControl { get; set; }
    public ZoomControlOptions? ZoomControlOptions { get; set; }
}

public enum MapTypeId { Roadmap, Hybrid }

public class MapRestriction
{
    /// <summary>
    /// The default box has all four sides at zero, a single point at 0,0, not the empty box that
    /// the other LatLngBoundsLiteral constructor gives for a null position.
    /// </summary>
    public LatLngBoundsLiteral LatLngBounds { get; set; } = new();
    public bool StrictBounds { get; set; }
}

public class ZoomControlOptions
{
    public ControlPosition Position { get; set; }
}

public class Padding
{
    public int Top { get; set; }
    public int Right { get; set; }
    public int Bottom { get; set; }
    public int Left { get; set; }
}

/// <summary>A mouse event on the map or a shape.</summary>
public class MouseEvent
{
    public LatLngLiteral LatLng { get; set; } = new();

    /// <summary>
    /// The event reaches .NET after the script has dispatched it, and the script does not hand a
    /// shape's events on to the map, so nothing is left to stop.
    /// </summary>
    public Task Stop() => Task.CompletedTask;
}

/// <summary>One rule of the map's look: the stylers for a feature's element.</summary>
public class MapTypeStyle
{
    public string FeatureType { get; set; } = string.Empty;
    public string ElementType { get; set; } = string.Empty;
    public IEnumerable<Dictionary<string, object>> Stylers { get; set; } = [];
}

public class GoogleMapStyleBuilder
{
    /// <summary>
    /// Rules build up in call order across every AddStyle call on one builder.
    /// </summary>
    private readonly List<MapTypeStyle> styles = new();

    public GoogleMapStyleBuilder AddStyle(string feature, string element, params GoogleMapStyler[] stylers)
    {
        styles.Add(new MapTypeStyle
        {
            FeatureType = feature,
            ElementType = element,
            Stylers = stylers.Select(s => new Dictionary<string, object> { [s.Key] = s.Value }).ToArray()
        });
        return this;
    }

    public GoogleMapStyleBuilder AddVisibility(string feature, string element, bool isVisible) =>
        AddStyle(feature, element, (GoogleMapStyleVisibility)isVisible);

    public GoogleMapStyleBuilder AddColor(string feature, string element, string color) =>
        AddStyle(feature, element, (GoogleMapStyleColor)color);

    /// <summary>
    /// Returns a copy, so styles added after Build do not change a list already handed to
    /// MapOptions.
    /// </summary>
    public IEnumerable<MapTypeStyle> Build() => styles.ToArray();
}

/// <summary>One styler of a style rule, e.g. {visibility: "off"}.</summary>
public abstract class GoogleMapStyler(string key, object value)
{
    public string Key { get; } = key;
    public object Value { get; } = value;
}

public sealed class GoogleMapStyleVisibility(string value) : GoogleMapStyler("visibility", value)
{
    public static explicit operator GoogleMapStyleVisibility(bool isVisible) => new(isVisible ? "on" : "off");
    public static explicit operator GoogleMapStyleVisibility(string value) => new(value);
}

public sealed class GoogleMapStyleColor(string value) : GoogleMapStyler("color", value)
{
    public static explicit operator GoogleMapStyleColor(string value) => new(value);
}

/// <summary>
/// The value is kept as a double, so it serializes as a JSON number rather than a string.
/// </summary>
public sealed class GoogleMapStyleSaturation(double value) : GoogleMapStyler("saturation", value)
{
    public static explicit operator GoogleMapStyleSaturation(double value) => new(value);
}

public sealed class GoogleMapStyleLightness(double value) : GoogleMapStyler("lightness", value)
{
    public static explicit operator GoogleMapStyleLightness(double value) => new(value);
}

public sealed class GoogleMapStyleGamma(double value) : GoogleMapStyler("gamma", value)
{
    public static explicit operator GoogleMapStyleGamma(double value) => new(value);
}
