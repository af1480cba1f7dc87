/*
 * Wraps the map script's markers, polylines and polygons as objects addressed by Guid, and keeps
 * keyed lists of them in step with app data. SyncListAsync drops shapes whose keys left the input,
 * refreshes the context and options of the rest, then creates the new ones and hooks listeners to
 * them. Bulk work goes to MapsObjectManager in one call per step, the i-th Guid paired with the
 * i-th argument.
 */
using System.Text.Json.Serialization;
using Microsoft.JSInterop;
using OneOf;
using DraveRa.Core.Views.Map.Google.Coordinates;

namespace DraveRa.Core.Views.Map.Google.Drawing;

/// <summary>What markers, polylines and polygons share; unset options keep the shape's own.</summary>
public class DrawShapeOptions
{
    public bool? Clickable { get; set; }
    public string? Cursor { get; set; }
    public bool? Draggable { get; set; }
    public Map? Map { get; set; }
    public bool? Visible { get; set; }
    public int? ZIndex { get; set; }
}

public class MarkerOptions : DrawShapeOptions
{
    /// <summary>Where an info window opened on the marker points, from the marker's position in pixels.</summary>
    public Point? AnchorPoint { get; set; }
    /// <summary>The address of the marker's image.</summary>
    public string? Icon { get; set; }
    public bool? Optimized { get; set; }
    public LatLngLiteral? Position { get; set; }
}

public class PolylineOptions : DrawShapeOptions
{
    public bool? Editable { get; set; }
    public bool? Geodesic { get; set; }
    public IEnumerable<LatLngLiteral>? Path { get; set; }
    public string? StrokeColor { get; set; }
    public float? StrokeOpacity { get; set; }
    public int? StrokeWeight { get; set; }
}

/// <summary>A polygon's options: a polyline's stroke, a fill, and one path or several instead of Path.</summary>
public class PolygonOptions : PolylineOptions
{
    public string? FillColor { get; set; }
    public float? FillOpacity { get; set; }

    /// <summary>
    /// Left out of serialization; PathsValue writes whichever case Paths holds under "paths", so
    /// the script gets a plain list of rings or one ring, not the OneOf wrapper.
    /// </summary>
    [JsonIgnore]
    public OneOf<IEnumerable<IEnumerable<LatLngLiteral>>, IEnumerable<LatLngLiteral>> Paths { get; set; }

    [JsonPropertyName("paths")]
    public object? PathsValue => Paths.Value;
}

public enum Animation { Drop }

/// <summary>The script's marker.</summary>
public class Marker : JsObjectRef
{
}

/// <summary>A shape of a list, with the context the app keeps for it.</summary>
public interface IListable<T>
{
    T Context { get; set; }
}

public class MarkerListable<T> : Marker, IListable<T>
{
    /// <summary>
    /// Starts as default! and is set by ShapeList when it creates the shape and again on each sync
    /// that keeps it.
    /// </summary>
    public T Context { get; set; } = default!;

    public Task SetPosition(LatLngLiteral position) => Invoke("setPosition", position);

    public Task SetAnimation(Animation animation) => Invoke("setAnimation", animation);
}

public class PolylineListable<T> : JsObjectRef, IListable<T>
{
    public T Context { get; set; } = default!;

    public static Task<PolylineListable<T>> CreateAsync(IJSRuntime js, PolylineOptions options) =>
        CreateAsync<PolylineListable<T>>(js, "google.maps.Polyline", options);

    public Task SetMap(Map? map) => Invoke("setMap", map);

    /// <summary>
    /// The cast to object keeps the array as one argument, so it is sent as the path instead of
    /// standing in for the argument list.
    /// </summary>
    public Task SetPath(LatLngLiteral[] path) => Invoke("setPath", (object)path);

    public async Task<IEnumerable<LatLngLiteral>> GetPath() => await Invoke<LatLngLiteral[]>("getPath");

    public Task SetOptions(PolylineOptions options) => Invoke("setOptions", options);
}

public class PolygonListable<T> : JsObjectRef, IListable<T>
{
    public T Context { get; set; } = default!;
}

/// <summary>A layer of shapes, each kept under a key.</summary>
public interface IShapeList
{
    Task HideAllAsync();

    /// <summary>Takes every shape off the map; with clear, the list also forgets them.</summary>
    Task RemoveAllAsync(bool clear);

    Task SetOptions(DrawShapeOptions options);
}

/// <summary>
/// TShape needs a parameterless constructor because AddAsync builds shapes itself; T is the context
/// kept on each shape, and TOptions goes to the script as given.
/// </summary>
public abstract class ShapeList<TShape, TOptions, T> : IShapeList where TShape : JsObjectRef, IListable<T>, new()
{
    /// <summary>
    /// Assigned only by SyncListAsync and CreateListAsync when they build a list, and used by every
    /// script call.
    /// </summary>
    private IJSRuntime js = default!;

    /// <summary>The script type of the shapes.</summary>
    protected abstract string Type { get; }

    protected Dictionary<string, TShape> Items { get; } = new();

    /// <summary>
    /// Makes the list hold the given shapes: the shapes of keys that are gone are removed, those
    /// kept take the new options and context, and new ones are created with the listeners, which
    /// get (event, key, shape).
    /// </summary>
    protected static async Task<TList> SyncListAsync<TList>(TList? list, IJSRuntime js, Dictionary<string, Tuple<TOptions, T>> items,
        Dictionary<string, Action<MouseEvent, string, TShape>> events) where TList : ShapeList<TShape, TOptions, T>, new()
    {
        // A null list means a first sync and a new list bound to js; an existing list keeps its
        // own runtime and ignores this js.
        list ??= new TList { js = js };
        // Removal comes first; the keys are copied to a list before RemoveAsync edits Items. E.g.
        // a list holding a and b, synced with b and c, removes a here.
        await list.RemoveAsync(list.Items.Keys.Where(k => !items.ContainsKey(k)).ToList());
        var kept = list.Items.Where(v => items.ContainsKey(v.Key)).ToList();
        kept.ForEach(v => v.Value.Context = items[v.Key].Item2);
        // kept is one list, so each shape is paired with its own options; every kept shape gets
        // setOptions even when nothing changed. Here b gets its new options.
        await list.Each("setOptions", kept.Select(v => v.Value), kept.Select(v => (object?)items[v.Key].Item1));
        // AddAsync skips keys already held, so only c is created; the events reach new shapes
        // only, and b keeps the listeners it was created with.
        await list.AddAsync(items, events);
        return list;
    }

    protected static async Task<TList> CreateListAsync<TList>(IJSRuntime js, Dictionary<string, Tuple<TOptions, T>> items)
        where TList : ShapeList<TShape, TOptions, T>, new()
    {
        var list = new TList { js = js };
        await list.AddAsync(items);
        return list;
    }

    protected async Task AddAsync(Dictionary<string, Tuple<TOptions, T>> items, Dictionary<string, Action<MouseEvent, string, TShape>>? events = null)
    {
        var added = items.Where(v => !Items.ContainsKey(v.Key))
            .Select(v => (v.Key, Shape: new TShape { JsRuntime = js, Context = v.Value.Item2 }, Options: (object?)v.Value.Item1)).ToList();
        if (added.Count == 0) return;
        // One call passes Type, the new Guids and their options, in the order of added.
        await js.InvokeVoidAsync("MapsObjectManager.createEach", Type, added.Select(v => v.Shape.Guid), JsObjectRef.Args(added.Select(v => v.Options)));
        // Shapes join Items only after that call returns, so a failing call leaves the list
        // unchanged.
        added.ForEach(v => Items[v.Key] = v.Shape);
        foreach (var (name, action) in events ?? new())
        {
            // One listener per event name covers all new shapes; the callback looks the shape up
            // by Guid in Items when the event fires, so an event for a shape since removed is
            // dropped.
            await JsObjectRef.Listen(js, added.Select(v => v.Shape.Guid), name, (guid, e) =>
            {
                if (Items.FirstOrDefault(v => v.Value.Guid == guid) is { Value: not null } item)
                    action(JsObjectRef.Read<MouseEvent>(e), item.Key, item.Value);
                return Task.CompletedTask;
            });
        }
    }

    private async Task RemoveAsync(List<string> keys)
    {
        if (keys.Count == 0) return;
        // Every key must be in Items, as the indexer throws otherwise; the script is told first
        // and Items is edited after.
        await js.InvokeVoidAsync("MapsObjectManager.remove", keys.Select(k => Items[k].Guid));
        keys.ForEach(k => Items.Remove(k));
    }

    /// <summary>Calls the method of each shape, the i-th with the i-th argument.</summary>
    protected Task Each(string method, IEnumerable<TShape> shapes, IEnumerable<object?> args) => Each(method, shapes.Select(v => v.Guid), args);

    private Task Each(string method, IEnumerable<Guid> guids, IEnumerable<object?> args) =>
        js.InvokeVoidAsync("MapsObjectManager.invokeEach", guids, method, JsObjectRef.Args(args)).AsTask();

    /// <summary>
    /// Keyed by Guid, not by list key; a dictionary's Keys and Values enumerate in the same order,
    /// so each Guid gets its own value.
    /// </summary>
    public Task SetVisibles(Dictionary<Guid, object> visibles) => Each("setVisible", visibles.Keys, visibles.Values);

    public Task HideAllAsync() => Each("setVisible", Items.Values, Items.Select(_ => (object?)false));

    /// <summary>
    /// With clear the shapes are removed in the script and dropped from Items; without it
    /// setMap(null) detaches each, yet Items keeps them, so a later sync sends them options instead
    /// of recreating them.
    /// </summary>
    public async Task RemoveAllAsync(bool clear)
    {
        if (clear) await RemoveAsync(Items.Keys.ToList());
        else await Each("setMap", Items.Values, Items.Select(_ => (object?)null));
    }

    public Task SetOptions(DrawShapeOptions options) => Each("setOptions", Items.Values, Items.Select(_ => (object?)options));
}

public class MarkerList<T> : ShapeList<MarkerListable<T>, MarkerOptions, T>
{
    protected override string Type => "google.maps.Marker";

    /// <summary>
    /// The list's own dictionary, not a copy: changing it changes the list.
    /// </summary>
    public Dictionary<string, MarkerListable<T>> Markers => Items;

    public static Task<MarkerList<T>> CreateAsync(IJSRuntime js, Dictionary<string, Tuple<MarkerOptions, T>> items) =>
        CreateListAsync<MarkerList<T>>(js, items);

    public static Task<MarkerList<T>> SyncAsync(MarkerList<T>? list, IJSRuntime js, Dictionary<string, Tuple<MarkerOptions, T>> items,
        Dictionary<string, Action<MouseEvent, string, MarkerListable<T>>> events) => SyncListAsync(list, js, items, events);

    public Task AddMultipleAsync(Dictionary<string, Tuple<MarkerOptions, T>> items) => AddAsync(items);

    public Task SetVisible(bool isVisible) => Each("setVisible", Items.Values, Items.Select(_ => (object?)isVisible));
}

public class PolylineList<T> : ShapeList<PolylineListable<T>, PolylineOptions, T>
{
    protected override string Type => "google.maps.Polyline";

    public Dictionary<string, PolylineListable<T>> Polylines => Items;

    public static Task<PolylineList<T>> SyncAsync(PolylineList<T>? list, IJSRuntime js, Dictionary<string, Tuple<PolylineOptions, T>> items,
        Dictionary<string, Action<MouseEvent, string, PolylineListable<T>>> events) => SyncListAsync(list, js, items, events);
}

public class PolygonList<T> : ShapeList<PolygonListable<T>, PolygonOptions, T>
{
    protected override string Type => "google.maps.Polygon";

    public static Task<PolygonList<T>> SyncAsync(PolygonList<T>? list, IJSRuntime js, Dictionary<string, Tuple<PolygonOptions, T>> items,
        Dictionary<string, Action<MouseEvent, string, PolygonListable<T>>> events) => SyncListAsync(list, js, items, events);
}
