/*
 * Drives the /respond page's map in bUnit by playing the map script's part through JS interop.
 * MapHost answers the script's getters from what the page last sent, reads back the objects the
 * page created, and fires events through the callbacks the page registered. OpenMap must run
 * first: it installs the answers, sets App and waits until the ten site markers, the area list and
 * the trends are in. Fire also needs a recorded listen call for its event. MapTests runs one job
 * of the map per test in the Map collection, one at a time.
 */
using System.Text.Json;
using Bunit;
using Microsoft.JSInterop;
using DraveRa.Core.Views.Map.Google;
using DraveRa.Core.Views.Map.Google.Coordinates;

namespace DraveRa.Insight.Tests;

/// <summary>
/// The /respond page with its map, the map script's side played by the test: it answers the zoom,
/// the bounds and what was last given to its objects, and raises the events the script would.
/// </summary>
public abstract class MapHost : AppHost
{
    /// <summary>
    /// The default view; the counts the idle tests expect depend on these bounds.
    /// </summary>
    protected static readonly LatLngBoundsLiteral EastAsia = new() { North = 40, South = 20, East = 145, West = 115 };

    /// <summary>
    /// Set by OpenMap and null before it.
    /// </summary>
    protected IRenderedComponent<Wasm.App> App { get; private set; }

    /// <summary>The view the script answers with.</summary>
    protected LatLngBoundsLiteral Bounds { get; set; } = EastAsia;

    /// <summary>Opens the page with the map at the zoom over East Asia, once the pins, the list and the trends are in.</summary>
    protected IRenderedComponent<Wasm.App> OpenMap(string uri = "respond", int zoom = 2)
    {
        // The script's answers: the view, and the paths and positions last given to its objects.
        JSInterop.AddInvocationHandler(new Answer<int>("getZoom", _ => zoom));
        // Bounds is read on each call, so setting it mid-test changes only later getBounds
        // answers.
        JSInterop.AddInvocationHandler(new Answer<LatLngBoundsLiteral>("getBounds", _ => Bounds));
        // getPath and getPosition answer with the last path or position the page gave that same
        // object, so the page reads back its own state as it would from a live map.
        JSInterop.AddInvocationHandler(new Answer<LatLngLiteral[]>("getPath", i => Last<LatLngLiteral[]>(i, "setPath", "path")));
        JSInterop.AddInvocationHandler(new Answer<LatLngLiteral>("getPosition", i => Last<LatLngLiteral>(i, "setOptions", "position")));
        App = Open(uri, Full);
        App.WaitForAssertion(() =>
        {
            // Ten markers with site icons show the pins are in; the text checks cover the list and
            // the trends. Loads are asynchronous, hence the ten-second wait.
            Assert.Equal(10, Created("Marker").Count(o => Icon(o).StartsWith("icons/site-")));
            Assert.Contains("Disasters with Sites in Area", App.Markup);
            Assert.Contains("Avg Hours to Respond,", App.Markup);
            Assert.Contains("M6.8 Earthquake", App.Markup);
        }, TimeSpan.FromSeconds(10));
        return App;
    }

    /// <summary>
    /// Matches only MapsObjectManager.invoke calls whose second argument names this method, and is
    /// not a catch-all handler.
    /// </summary>
    private sealed class Answer<T>(string method, Func<JSRuntimeInvocation, T> answer)
        : JSRuntimeInvocationHandlerBase<T>(i => i.Identifier == "MapsObjectManager.invoke" && Arg(i, 1) == method, false)
    {
        protected override Task<T> HandleAsync(JSRuntimeInvocation invocation)
        {
            // The base call is not awaited; the answer is computed from the recorded calls at the
            // moment of the get and returned as a completed task.
            base.HandleAsync(invocation);
            return Task.FromResult(answer(invocation));
        }
    }

    /// <summary>The value last given to the object: by the method, or else in its options when made.</summary>
    private T Last<T>(JSRuntimeInvocation get, string method, string option)
    {
        // The first argument is the object's id.
        var guid = get.Arguments[0];
        // Gathers this object's set calls for the method in call order; setOptions calls that lack
        // the option are dropped, while a setPath value is the path itself.
        var sets = Calls("MapsObjectManager.invoke").Where(i => Equals(i.Arguments[0], guid) && Arg(i, 1) == method).Select(i => (JsonElement)i.Arguments[2])
            .Where(v => method == "setPath" || v.TryGetProperty(option, out _)).ToList();
        // With no such set, the value comes from the options given when the object was made
        // through MapsObjectManager.create; otherwise it is the last set. A marker made at one
        // position and then moved by setOptions therefore answers with the new position.
        var value = sets.Count == 0 ? ((JsonElement)Calls("MapsObjectManager.create").Last(i => Equals(i.Arguments[0], guid)).Arguments[2]).GetProperty(option)
            : method == "setPath" ? sets[^1] : sets[^1].GetProperty(option);
        // Web options read camelCase names case-insensitively.
        return value.Deserialize<T>(JsonSerializerOptions.Web);
    }

    /// <summary>
    /// JSON string elements are unwrapped so comparisons see the bare text; other arguments go
    /// through ToString, and null stays null.
    /// </summary>
    protected static string Arg(JSRuntimeInvocation i, int n) =>
        i.Arguments[n] is JsonElement { ValueKind: JsonValueKind.String } e ? e.GetString() : i.Arguments[n]?.ToString();

    protected IReadOnlyList<JSRuntimeInvocation> Calls(string identifier) => Invoked(identifier);

    /// <summary>
    /// An empty string for no icon lets callers use StartsWith and equality without null checks.
    /// </summary>
    protected static string Icon(JsonElement options) => options.TryGetProperty("icon", out var v) ? v.GetString() : "";

    /// <summary>The options of the shapes of the script type ("Marker", "Polyline", "Polygon") made so far.</summary>
    protected IEnumerable<JsonElement> Created(string type) => Made(type).Select(v => v.Options);

    /// <summary>
    /// Objects come either in batches through createEach, whose second and third arguments are
    /// parallel arrays of ids and options zipped together, or one at a time through create, where
    /// only calls carrying options (more than two arguments) count. Batched objects are listed
    /// first.
    /// </summary>
    protected IEnumerable<(Guid Guid, JsonElement Options)> Made(string type) =>
        Calls("MapsObjectManager.createEach").Where(i => Arg(i, 0) == "google.maps." + type)
            .SelectMany(i => ((IEnumerable<Guid>)i.Arguments[1]).Zip(((object[])i.Arguments[2]).Cast<JsonElement>()))
            .Concat(Calls("MapsObjectManager.create").Where(i => Arg(i, 1) == "google.maps." + type && i.Arguments.Count > 2)
                .Select(i => ((Guid)i.Arguments[0], (JsonElement)i.Arguments[2])));

    /// <summary>
    /// The second argument of each prepareMapMessage call in call order, so Messages.Last() is the
    /// latest message.
    /// </summary>
    protected IEnumerable<string> Messages => Calls("WasmUiHelper.prepareMapMessage").Select(i => i.Arguments[1]?.ToString());

    /// <summary>Raises the event the script would raise on the object (the map when none is named).</summary>
    protected Task Fire(string name, object e = null, Guid? on = null)
    {
        // Takes the latest listen for the event; when an object is named, that listen must cover
        // its id.
        var listen = Calls("MapsObjectManager.listen").Last(i => Arg(i, 1) == name && (on is null || ((IEnumerable<Guid>)i.Arguments[0]).Contains(on.Value)));
        // Without a named object, the source is the first id the listen covers.
        var source = on ?? ((IEnumerable<Guid>)listen.Arguments[0]).First();
        var callback = ((DotNetObjectReference<JsCallback>)listen.Arguments[2]).Value;
        // The event argument is serialized with web options into a JsonElement, as the script
        // would send it, and the callback runs on the renderer's dispatcher.
        return App.InvokeAsync(() => callback.Invoke(source, JsonSerializer.SerializeToElement(e, JsonSerializerOptions.Web)));
    }

    /// <summary>Finds the element and changes it in one go, so that no render comes between.</summary>
    protected Task Change(string selector, object value, int index = 0) => App.InvokeAsync(() => App.FindAll(selector)[index].ChangeAsync(new() { Value = value }));

    /// <summary>Retries the assertion until it passes: the map's script calls come without renders.</summary>
    protected static async Task Eventually(Action assertion)
    {
        // Polls every 50 ms and swallows failures until about 5 seconds have passed; after that
        // the exception filter is false and the last failure propagates.
        for (var wait = 0; ; wait += 50)
        {
            try { assertion(); return; }
            catch (Exception) when (wait < 5000) { await Task.Delay(50); }
        }
    }

    protected Task Click(string selector, int index = 0) => App.InvokeAsync(() => App.FindAll(selector)[index].ClickAsync(new()));

    /// <summary>
    /// The shape of a map mouse event's argument.
    /// </summary>
    protected static object At(double lat, double lng) => new { latLng = new { lat, lng } };

    /// <summary>Drops a search pin by a right click near Tokyo: 3 sites lie within 100 miles.</summary>
    protected async Task SearchTokyo()
    {
        // A right click at 35.5, 139.8.
        await Fire("contextmenu", At(35.5, 139.8));
        await Eventually(() => Assert.Contains("3 site(s) total", Messages));
    }
}

/// <summary>The map's tests run alone, after the others: they are the heaviest.</summary>
[CollectionDefinition("Map", DisableParallelization = true)]
public class MapCollection
{
}

/// <summary>
/// The map's jobs, through MapWidget and its Google Maps wrapper.
/// </summary>
[Collection("Map")]
public class MapTests : MapHost
{
    [Fact]
    public async Task The_map_opens_at_zoom_2_with_the_sites_clustered_up_to_zoom_6()
    {
        OpenMap();

        // Exactly one map is created; its options are the fourth argument.
        var map = Calls("MapsObjectManager.create").Single(i => Arg(i, 1) == "google.maps.Map");
        Assert.Equal(2, ((JsonElement)map.Arguments[3]).GetProperty("zoom").GetInt32());
        // The sites' clusterer is told apart from others by the class name in its options, the
        // fifth argument.
        var clusterer = Calls("MapsObjectManager.create").Single(i => Arg(i, 1) == "MarkerClusterer" && Arg(i, 4).Contains("map-cluster-site"));
        Assert.Equal(6, ((JsonElement)clusterer.Arguments[4]).GetProperty("maxZoom").GetInt32());
        // All ten sites go to the clusterer in a single addMarkers call.
        await Eventually(() => Assert.Contains(Calls("MapsObjectManager.invoke"), i => Arg(i, 1) == "addMarkers" && ((JsonElement)i.Arguments[2]).GetArrayLength() == 10));
    }

    [Fact]
    public async Task Idle_loads_the_layers_inside_the_view()
    {
        OpenMap();

        await Fire("idle");

        // Of the data only the earthquake near Tokyo, the typhoon near Taiwan and two forecast areas lie in the view.
        await Eventually(() =>
        {
            // Site markers are left out; the incident icons are sorted so the order they were made
            // does not matter.
            Assert.Equal(["icons/incident-eq.svg", "icons/incident-tc.svg"], Created("Marker").Select(Icon).Where(v => !v.StartsWith("icons/site-")).Order());
            Assert.Equal(2, Created("Polygon").Count(o => o.GetProperty("fillColor").GetString() == "#965BD6"));
        });
    }

    [Fact]
    public async Task Areas_no_longer_in_the_view_leave_the_map_with_their_legend()
    {
        var removed = new List<Guid>();
        // Collects the ids the page removes, so they can be checked later.
        JSInterop.SetupVoid("MapsObjectManager.remove", i => { removed.AddRange((IEnumerable<Guid>)i.Arguments[0]); return true; }).SetVoidResult();
        OpenMap();
        await Fire("idle");
        // The third checkbox turns on the historical areas.
        await Change("#view-tabs-1 fieldset > div:nth-of-type(3) input", true);
        await Eventually(() => Assert.Contains(Calls("WasmUiHelper.prepareMapLegend"), i => i.Arguments[1] is Core.Models.Insight.Map.MapLegend { Title: "Historical Disasters" }));
        // Forecast and historical polygons made so far, by id.
        var areas = Made("Polygon").Where(v => v.Options.GetProperty("fillColor").GetString() is "#965BD6" or "#1C65F6").Select(v => v.Guid).ToList();

        // A view far from every area, so the next idle must remove them all.
        Bounds = new() { North = -40, South = -60, East = -10, West = -40 };
        await Fire("idle");

        await Eventually(() => Assert.Subset(removed.ToHashSet(), areas.ToHashSet()));
        // Four areas were on the map before the view moved.
        Assert.Equal(4, areas.Count);
        // The last toggle of the bottom-right control, the legend, passes false as its fourth
        // argument.
        Assert.Equal(JsonValueKind.False, ((JsonElement)Calls("MapsObjectManager.toggleControl").Last(i => Arg(i, 1).Contains("BOTTOM_RIGHT")).Arguments[3]).ValueKind);
    }

    [Fact]
    public async Task The_historical_and_geopolitical_toggles_load_their_areas_with_a_legend()
    {
        OpenMap();

        await Change("#view-tabs-1 fieldset > div:nth-of-type(3) input", true);
        await Eventually(() => Assert.Contains(Calls("WasmUiHelper.prepareMapLegend"), i => i.Arguments[1] is Core.Models.Insight.Map.MapLegend { Title: "Historical Disasters" }));
        Assert.Contains(Created("Polygon"), o => o.GetProperty("fillColor").GetString() == "#1C65F6");

        await Change("#view-tabs-1 fieldset > div:nth-of-type(4) input", true);
        await Eventually(() => Assert.Contains(Calls("WasmUiHelper.prepareMapLegend"), i => i.Arguments[1] is Core.Models.Insight.Map.MapLegend { Title: "Geopolitical Footprint" }));
        Assert.Contains(Created("Polygon"), o => o.GetProperty("fillColor").GetString() == "#00FFFF");
    }

    [Fact]
    public async Task A_right_click_searches_100_miles_around_and_more_make_a_shape()
    {
        OpenMap(zoom: 5);

        await SearchTokyo();

        Assert.Equal(2, Created("Marker").Count(o => Icon(o) == "icons/map-pin.svg"));
        // The search circle is the only polyline made.
        var circle = Assert.Single(Created("Polyline"));
        // The circle is drawn as a path of 46 points.
        Assert.Equal(46, circle.GetProperty("path").GetArrayLength());
        // The three found sites are shown by one batched setVisible call carrying three true
        // values.
        Assert.Contains(Calls("MapsObjectManager.invokeEach"), i => Arg(i, 1) == "setVisible" && ((object[])i.Arguments[2]).Count(v => v is JsonElement { ValueKind: JsonValueKind.True }) == 3);

        // A second right click nearby; the search then becomes a shape whose setPath carries four
        // points.
        await Fire("contextmenu", At(35.0, 138.5));
        await Eventually(() => Assert.Contains(Calls("MapsObjectManager.invoke"), i => Arg(i, 1) == "setPath" && ((JsonElement)i.Arguments[2]).GetArrayLength() == 4));
    }

    [Fact]
    public async Task Dragging_the_centre_pin_searches_again_there()
    {
        OpenMap(zoom: 5);
        await SearchTokyo();
        // The first map-pin marker made is the centre pin.
        var centre = Made("Marker").First(v => Icon(v.Options) == "icons/map-pin.svg").Guid;

        // Both drag and dragend are fired at the new point; a search there finds one site.
        await Fire("drag", At(25.0, 121.3), centre);
        await Fire("dragend", At(25.0, 121.3), centre);

        await Eventually(() => Assert.Contains("1 site(s) total", Messages));
    }

    [Fact]
    public async Task The_place_search_searches_at_the_place_or_says_it_is_not_found()
    {
        OpenMap();
        // The autocomplete is created only after the input is focused.
        await App.Find("input.native").FocusAsync(new());
        await Eventually(() => Assert.Contains(Calls("MapsObjectManager.create"), i => Arg(i, 1) == "google.maps.places.Autocomplete"));
        // A place without geometry gets the not-found message.
        var place = JSInterop.Setup<Core.Views.Map.Google.Places.PlaceResult>("MapsObjectManager.invoke", i => Arg(i, 1) == "getPlace");

        place.SetResult(new() { Name = "Atlantis" });
        await Fire("place_changed");
        await Eventually(() => Assert.Contains("Atlantis is not found", Messages));

        // bUnit uses the most recently added matching handler, so this answer replaces the one
        // above for later getPlace calls.
        JSInterop.Setup<Core.Views.Map.Google.Places.PlaceResult>("MapsObjectManager.invoke", i => Arg(i, 1) == "getPlace")
            .SetResult(new() { Name = "Tokyo, Japan", Geometry = new() { Location = new(35.6762, 139.6503) } });
        await Fire("place_changed");
        await Eventually(() => Assert.Contains("3 site(s) total", Messages));
    }

    [Fact]
    public async Task Clicking_a_site_opens_its_details_with_the_reports()
    {
        OpenMap();
        // The site is picked by its latitude among the made markers.
        var site = Made("Marker").First(v => v.Options.GetProperty("position").GetProperty("lat").GetDouble() == 35.5308).Guid;

        // Mouseover sets the tooltip through setOptions; click fills the info window through
        // setContent.
        await Fire("mouseover", At(35.5308, 139.7029), site);
        await Fire("click", At(35.5308, 139.7029), site);

        Assert.Contains(Calls("MapsObjectManager.invoke"), i => Arg(i, 1) == "setOptions" && Arg(i, 2).Contains("Click to view site details"));
        await Eventually(() => Assert.Contains(Calls("MapsObjectManager.invoke"), i => Arg(i, 1) == "setContent" && Arg(i, 2).Contains("Kawasaki Works") && Arg(i, 2).Contains("Site impact history")));
    }

    [Fact]
    public async Task Proximity_pairs_draw_the_relationship_lines_with_their_count()
    {
        OpenMap();

        await Click(".subtier-icon");

        await Eventually(() => Assert.Contains("5 relationship(s) found", Messages));
        // Only lines with a stroke opacity above zero count as drawn.
        Assert.Equal(5, Created("Polyline").Count(o => o.GetProperty("strokeOpacity").GetDouble() > 0));
    }

    [Fact]
    public async Task The_tier_tag_and_category_filters_narrow_the_found_sites()
    {
        OpenMap(zoom: 5);
        await SearchTokyo();
        await Click(".show-icon");

        // The third tier radio narrows the three found sites to one.
        await Change("label.toggle input[type=radio]", true, 2);
        await Eventually(() => Assert.Equal("1 site(s) filtered from 3 total", Messages.Last()));

        // Back to the first radio, then a category filter by text narrows them to one again.
        await Change("label.toggle input[type=radio]", true, 0);
        await Change(".map-menu input.e-input", "semiconductors");
        await Eventually(() => Assert.Equal("1 site(s) filtered from 3 total", Messages.Last()));
    }

    [Fact]
    public async Task The_menus_report_reset_and_map_type_work()
    {
        OpenMap();

        await Click(".site-icon");
        // The report menu opens a link ending in the report's name.
        await Eventually(() => Assert.Contains(Calls("WasmUiHelper.openLink"), i => Arg(i, 0).EndsWith("name=SitesInGeographicArea")));
        // The second menu entry switches the map to the hybrid type.
        await Click(".menu-text", 1);
        Assert.Contains(Calls("MapsObjectManager.invoke"), i => Arg(i, 1) == "setMapTypeId" && Arg(i, 2).Contains("MapTypeId.HYBRID"));
        await Click(".show-icon");
        Assert.Contains(Calls("MapsObjectManager.toggleControl"), i => Arg(i, 1).Contains("RIGHT_TOP") && i.Arguments[3] is JsonElement { ValueKind: JsonValueKind.True });
        // Reset zooms the map back, seen as a setZoom call.
        await Click(".repeat-icon");
        await Eventually(() => Assert.Contains(Calls("MapsObjectManager.invoke"), i => Arg(i, 1) == "setZoom"));
    }
}
