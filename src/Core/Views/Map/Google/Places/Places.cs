using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DraveRa.Core.Views.Map.Google.Coordinates;

namespace DraveRa.Core.Views.Map.Google.Places;

/// <summary>Searches places; it draws its attributions into the element.</summary>
public sealed class PlacesService : JsObjectRef
{
    public static Task<PlacesService> CreateAsync(IJSRuntime js, ElementReference element) =>
        CreateAsync<PlacesService>(js, "google.maps.places.PlacesService", element);
}

/// <summary>Suggests places under a text input and raises "place_changed" when one is chosen.</summary>
public sealed class Autocomplete : JsObjectRef
{
    public static Task<Autocomplete> CreateAsync(IJSRuntime js, ElementReference input, AutocompleteOptions options) =>
        CreateAsync<Autocomplete>(js, "google.maps.places.Autocomplete", input, options);

    /// <summary>The chosen place; a name typed with no place found has no geometry.</summary>
    public Task<PlaceResult?> GetPlace() => Invoke<PlaceResult?>("getPlace");
}

public class AutocompleteOptions
{
    public LatLngBoundsLiteral? Bounds { get; set; }
    public string[]? Fields { get; set; }
    public string[]? Types { get; set; }
}

public class PlaceResult
{
    public string? Name { get; set; }
    public PlaceGeometry? Geometry { get; set; }
}

public class PlaceGeometry
{
    public LatLngLiteral Location { get; set; } = new();
}
