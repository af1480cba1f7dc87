using Microsoft.JSInterop;
using DraveRa.Core.Views.Map.Google.Coordinates;
using DraveRa.Core.Views.Map.Google.Drawing;

namespace DraveRa.Core.Views.Map.Google;

/// <summary>A box of HTML over the map at a position or above a marker.</summary>
public sealed class InfoWindow : JsObjectRef
{
    public static Task<InfoWindow> CreateAsync(IJSRuntime js, InfoWindowOptions options) =>
        CreateAsync<InfoWindow>(js, "google.maps.InfoWindow", options);

    public Task SetOptions(InfoWindowOptions options) => Invoke("setOptions", options);

    public Task Open(Map map, Marker? anchor) => Invoke("open", map, anchor);

    public Task Close() => Invoke("close");

    public Task<LatLngLiteral?> GetPosition() => Invoke<LatLngLiteral?>("getPosition");

    public Task SetContent(string content) => Invoke("setContent", content);
}

public class InfoWindowOptions
{
    public string? Content { get; set; }
    public bool? DisableAutoPan { get; set; }
    public int? MaxWidth { get; set; }
    public LatLngLiteral? Position { get; set; }
}
