/*
 * A Blazor map component over the Google Maps interop. After the first render it creates two info
 * windows, wires map events to handlers and places overlay controls, then resets the view. Zoom
 * changes set the visibility flags for areas, points and details. Idle events query entity, event
 * and, when shown, geopolitical points within the current view polygon. View toggles are
 * properties whose setters redraw their shape group at once, and search pins, added by right-click
 * or by the script drag helper, start a site search around the pin.
 */
namespace DraveRa.Insight.Wasm.Shared;

using System.Collections.Generic;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using OneOf;
using Core.Models.Insight;
using Core.Models.Insight.Map;
using Core.Services.Insight;
using Core.Views.Map;
using Core.Views.Map.Google;
using Core.Views.Map.Google.Coordinates;
using Core.Views.Map.Google.Drawing;
using Core.Views.Map.Google.MarkerClusterer;
using Core.Views.Map.Google.Places;
using Core.Views.Map.Google.Controls;

[Authorize]
public partial class MapWidget : ComponentBase, IDisposable
{
	/// <summary>
	/// Fill and stroke opacities as fractions from 0 to 1, used by the shape styles registered in
	/// OnInitialized.
	/// </summary>
	const float POLYGON_OPACITY_MIN = 0.1f;
	const float POLYGON_OPACITY_LOW = 0.25f;
	const float POLYGON_OPACITY_HIGH = 0.5f;
	const float POLYGON_OPACITY_MAX = 1.0f;
	const float POLYLINE_STROKE_OPACITY = 0.75f;
	const int POLYLINE_STROKE_THICKNESS_THIN = 1;
	const int POLYLINE_STROKE_THICKNESS_NORMAL = 2;
	const int POLYLINE_STROKE_THICKNESS_THICK = 3;
	ElementReference mapMenu;
	ElementReference mapAnalysis;
	ElementReference mapView;
	ElementReference mapPlace;
	ElementReference mapSize;
	ElementReference mapType;
	ElementReference mapLegend;
	ElementReference mapMessage;
	ElementReference mapToast;
	/// <summary>
	/// Created in OnInitialized and handed to script on first render, so script can call
	/// OnPinAddEnded by the name "PushpinAdded". It is released in Dispose.
	/// </summary>
	DotNetObjectReference<MapWidget>? objRef;
	bool viewSitesNoDisaster = false;
	bool viewHistoricalDisaster = false;
	bool viewGeopoliticalFootprint = false;
	bool? siteTier = null;
	/// <summary>
	/// Both info windows stay null until the first render has finished creating them.
	/// </summary>
	InfoWindow? infoBox;
	InfoWindow? infoTip;
	(MouseEvent e, OneOf<PolylineListable<SearchShapeContext>,MarkerListable<SearchMarkerContext>,MarkerListable<EntityMarkerContext>,MarkerListable<EventMarkerContext>,MarkerListable<SiteMarkerContext>,PolylineListable<ProximityLineContext>,PolygonListable<ForecastPolygonContext>,PolygonListable<AreaPolygonContext>> target) infoTipEvent;
	PlacesService? placesService;
	Autocomplete? placesAutocomplete;
	PolylineListable<SearchShapeContext>? searchShape = null;
	MarkerList<SearchMarkerContext>? searchLayer = null;
	MarkerList<EntityMarkerContext>? entityLayer = null;
	MarkerList<EventMarkerContext>? eventLayer = null;
	MarkerClusterer? eventClusterer = null;
	MarkerList<SiteMarkerContext>? siteLayer = null;
	MarkerClusterer? siteClusterer = null;
	PolylineList<ProximityLineContext>? proximityLayer = null;
	PolygonList<ForecastPolygonContext>? forecastAreas = null;
	PolygonList<AreaPolygonContext>? historyAreas = null;
	MarkerList<EventMarkerContext>? historyLayer = null;
	PolygonList<AreaPolygonContext>? geopolitAreas = null;
	/// <summary>
	/// Coordinate limits just inside ±85 degrees of latitude and ±180 degrees of longitude.
	/// </summary>
	const double LIMIT_LATITUDE = 84.99;
	const double LIMIT_LONGITUDE = 179.99;
	const byte COORD_PRECISION = 4;
	const int SEARCH_RADIUS_IN_MILES = 100;
	/// <summary>
	/// Equals 1500 miles in metres (1500 × 1609.344).
	/// </summary>
	const double SEARCH_MAX_RADIUS_IN_M = 2414016.0;
	/// <summary>
	/// Zoom thresholds read by OnZoomChanged, OnBoundsChanged and OnPinAddEnded to decide which
	/// layers show.
	/// </summary>
	const int ZOOM_LEVEL1_TO = 2;
	const int ZOOM_LEVEL2_TO = 4;
	const int ZOOM_LEVELS_TO = 6;
	const int ZOOM_FILTERED_TO = 8;
	const int ZOOM_DETAILS_FROM = 12;
	const int ZOOM_DETAILS_TO = 15;

	[Inject] IDataService DataService { get; set; } = default!;

	[Inject] IJSRuntime JsRuntime { get; set; } = default!;

	[Inject] ILocalStorageService LocalStorage { get; set; } = default!;

	[Inject] IViewService ViewService { get; set; } = default!;

	[CascadingParameter] CascadingContext? PageContext { get; set; }

	[Parameter] public Metric Metric { get; set; } = default!;

	public bool IsPointsVisible { get; set; }

	public bool IsDetailsVisible { get; set; }

	public int FoundSites { get; set; }

	public bool AddingSearchPin { get; set; }

	public bool DraggingSearchPin { get; set; }

	public bool ShowingProximity { get; set; }

	public bool ShowingViewMenu { get; set; }

	/// <summary>
	/// Each view setter stores its flag and then redraws the matching shape group, so an assignment
	/// takes effect on the map at once.
	/// </summary>
	public bool ViewSitesWithDisaster
	{
		get => viewSitesWithDisaster;
		set
		{
			viewSitesWithDisaster = value;
			ToggleEventShapes();
		}
	}

	public bool ViewSitesNoDisaster
	{
		get => viewSitesNoDisaster;
		set
		{
			viewSitesNoDisaster = value;
			ToggleEventShapes();
		}
	}

	public bool ViewHistoricalDisaster
	{
		get => viewHistoricalDisaster;
		set
		{
			// Historical and geopolitical views exclude each other. Turning this on while the
			// footprint shows first sets that property to false, which redraws the geopolitical
			// shapes. The inner setter gets false, so it never calls back into this one.
			if (value && ViewGeopoliticalFootprint)
			{
				ViewGeopoliticalFootprint = false;
			}
			viewHistoricalDisaster = value;
			ToggleEventShapes();
		}
	}

	public bool ViewGeopoliticalFootprint
	{
		get => viewGeopoliticalFootprint;
		set
		{
			// Mirror of the exclusion in ViewHistoricalDisaster: the other view is switched off
			// through its setter before this flag is stored.
			if (value && ViewHistoricalDisaster)
			{
				ViewHistoricalDisaster = false;
			}
			viewGeopoliticalFootprint = value;
			ToggleGeopoliticalShapes();
		}
	}

	public bool ViewEntityConflicts
	{
		get => viewEntityConflicts;
		set
		{
			viewEntityConflicts = value;
			ToggleEntityShapes();
		}
	}

	public bool ViewEntityShippings
	{
		get => viewEntityShippings;
		set
		{
			viewEntityShippings = value;
			ToggleEntityShapes();
		}
	}

	protected override void OnInitialized()
	{
		// The reference must exist before the first render, which passes it to script.
		objRef = DotNetObjectReference.Create(this);
		// Styles are keyed by the context type and an integer. TryAdd leaves an existing key
		// untouched, so running this again keeps the earlier styles. Entries for area polygons
		// carry three or six styles, while the other entries carry one each.
		shapeStyles.TryAdd((typeof(SearchShapeContext), 0), new ShapeStyle[] {
			new() { Color = "#0000FF", Width = POLYLINE_STROKE_THICKNESS_NORMAL, Opacity = POLYLINE_STROKE_OPACITY }
		});
		shapeStyles.TryAdd((typeof(ProximityLineContext), 0), new ShapeStyle[] {
			new() { Color = "#9B9B9B", Width = POLYLINE_STROKE_THICKNESS_THICK, Opacity = POLYLINE_STROKE_OPACITY }
		});
		shapeStyles.TryAdd((typeof(ProximityLineContext), 1), new ShapeStyle[] {
			new() { Color = "#1A5C7B", Width = POLYLINE_STROKE_THICKNESS_THICK, Opacity = POLYLINE_STROKE_OPACITY }
		});
		shapeStyles.TryAdd((typeof(ForecastPolygonContext), 0), new ShapeStyle[] {
			new() { Color = "#965BD6", Width = POLYLINE_STROKE_THICKNESS_NORMAL, Opacity = 0.2f, StrokeOpacity = POLYGON_OPACITY_HIGH }
		});
		shapeStyles.TryAdd((typeof(ForecastPolygonContext), 1), new ShapeStyle[] {
			new() { Color = "#747475", Width = POLYLINE_STROKE_THICKNESS_NORMAL, Opacity = POLYGON_OPACITY_MIN, StrokeOpacity = 0.3f }
		});
		shapeStyles.TryAdd((typeof(AreaPolygonContext), 0), new ShapeStyle[] {
			new() { Color = "#9C9FA5", Width = POLYLINE_STROKE_THICKNESS_THIN, Opacity = POLYGON_OPACITY_MIN, StrokeOpacity = POLYGON_OPACITY_MAX },
			new() { Color = "#747475", Width = POLYLINE_STROKE_THICKNESS_THIN, Opacity = 0.35f, StrokeOpacity = POLYGON_OPACITY_MAX },
			new() { Color = "#5C5C5F", Width = POLYLINE_STROKE_THICKNESS_THIN, Opacity = 0.7f, StrokeOpacity = POLYGON_OPACITY_MAX }
		});
		shapeStyles.TryAdd((typeof(AreaPolygonContext), 351), new ShapeStyle[] {
			new() { Color = "#1C65F6", Width = POLYLINE_STROKE_THICKNESS_THIN, Opacity = POLYGON_OPACITY_MIN, StrokeOpacity = POLYGON_OPACITY_MAX },
			new() { Color = "#1C65F6", Width = POLYLINE_STROKE_THICKNESS_THIN, Opacity = 0.35f, StrokeOpacity = POLYGON_OPACITY_MAX },
			new() { Color = "#1C65F6", Width = POLYLINE_STROKE_THICKNESS_THIN, Opacity = 0.7f, StrokeOpacity = POLYGON_OPACITY_MAX }
		});
		shapeStyles.TryAdd((typeof(AreaPolygonContext), 353), new ShapeStyle[] {
			new() { Color = "#FBB23B", Width = POLYLINE_STROKE_THICKNESS_THIN, Opacity = POLYGON_OPACITY_MIN, StrokeOpacity = POLYGON_OPACITY_MAX },
			new() { Color = "#FBB23B", Width = POLYLINE_STROKE_THICKNESS_THIN, Opacity = 0.35f, StrokeOpacity = POLYGON_OPACITY_MAX },
			new() { Color = "#FBB23B", Width = POLYLINE_STROKE_THICKNESS_THIN, Opacity = 0.7f, StrokeOpacity = POLYGON_OPACITY_MAX }
		});
		shapeStyles.TryAdd((typeof(AreaPolygonContext), 354), new ShapeStyle[] {
			new() { Color = "#00CC99", Width = POLYLINE_STROKE_THICKNESS_THIN, Opacity = 0.2f, StrokeOpacity = POLYGON_OPACITY_MAX },
			new() { Color = "#00FFFF", Width = POLYLINE_STROKE_THICKNESS_THIN, Opacity = 0.2f, StrokeOpacity = POLYGON_OPACITY_MAX },
			new() { Color = "#6495ED", Width = POLYLINE_STROKE_THICKNESS_THIN, Opacity = 0.2f, StrokeOpacity = POLYGON_OPACITY_MAX },
			new() { Color = "#E3A857", Width = POLYLINE_STROKE_THICKNESS_THIN, Opacity = 0.2f, StrokeOpacity = POLYGON_OPACITY_MAX },
			new() { Color = "#738678", Width = POLYLINE_STROKE_THICKNESS_THIN, Opacity = 0.2f, StrokeOpacity = POLYGON_OPACITY_MAX },
			new() { Color = "#FF7518", Width = POLYLINE_STROKE_THICKNESS_THIN, Opacity = 0.2f, StrokeOpacity = POLYGON_OPACITY_MAX }
		});
	}

	public void Dispose()
	{
		// Standard dispose pattern: managed cleanup runs only when disposing is true.
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			objRef?.Dispose();
		}
	}

	async Task OnAfterInitialized(bool firstRender)
	{
		// Runs only on the first render, when the element references and the map interop object
		// are ready.
		if (firstRender == false) return;
		infoBox = await InfoWindow.CreateAsync(map.JsRuntime, new InfoWindowOptions() { DisableAutoPan = false });
		infoTip = await InfoWindow.CreateAsync(map.JsRuntime, new InfoWindowOptions() { DisableAutoPan = false });
		// All listeners are registered before ResetView at the end, so any bounds, zoom or idle
		// event raised by the reset reaches its handler.
		await map.InteropObject.AddListener("bounds_changed", async () => {
			await OnBoundsChanged();
		});
		await map.InteropObject.AddListener("zoom_changed", async () => {
			await OnZoomChanged();
		});
		await map.InteropObject.AddListener("idle", async () => {
			await OnViewChanged();
		});
		// A plain map click closes the info box. A right-click ("contextmenu") drops a search pin
		// instead.
		await map.InteropObject.AddListener("click", async () => {
			await OnInfoBoxClosed();
		});
		await map.InteropObject.AddListener<MouseEvent>("contextmenu", async e => {
			await OnPinDropped(e);
		});
		await map.InteropObject.AddControl(ControlPosition.BottomRight, mapLegend);
		await map.InteropObject.AddControl(ControlPosition.BottomCenter, mapMessage);
		await map.InteropObject.AddControl(ControlPosition.TopCenter, mapToast);
		await map.InteropObject.AddControl(ControlPosition.LeftCenter, mapSize);
		await map.InteropObject.AddControl(ControlPosition.LeftCenter, mapType);
		// The menu, view and analysis controls and the pushpin drag helper exist only in
		// full-featured mode. Without them OnPinAddEnded is never called from script.
		if (IsFullFeatured)
		{
			await map.InteropObject.AddControl(ControlPosition.LeftTop, mapMenu);
			await map.InteropObject.AddControl(ControlPosition.RightTop, mapView);
			await map.InteropObject.AddControl(ControlPosition.TopLeft, mapAnalysis);
			await JsRuntime.InvokeVoidAsync("WasmUiHelper.prepareMapPushpin", map.InteropObject.Guid, map.Id, objRef, "PushpinAdded");
		}
		await ResetView(true);
	}

	async Task OnBoundsChanged()
	{
		// Applies only when the map is not the primary view or is full screen. For example, at
		// zoom 2 it jumps to zoom 3 centred on 20° N, 0° E, so the widest zoom is skipped in the
		// larger layout.
		var isFull = !Metric.IsPrimaryView || await map.InteropObject.IsFullScreen();
		var level = await map.InteropObject.GetZoom();
		if (isFull && level == ZOOM_LEVEL1_TO)
		{
			await map.InteropObject.SetZoom(3);
			await map.InteropObject.SetCenter(new LatLngLiteral { Lat = 20, Lng = 0 });
		}
	}

	async Task OnZoomChanged()
	{
		var level = await map.InteropObject.GetZoom();
		// Worked levels: at zoom 5 areas show in group 3 and points and details are hidden. At
		// zoom 7, areas show only when not full-featured (7 ≤ 8), and points show. At zoom 1 areas
		// are hidden, with group 1. Details show only from 12 to 15.
		IsAreasVisible = level >= ZOOM_LEVEL1_TO && (level <= ZOOM_LEVELS_TO || (IsFullFeatured == false && level <= ZOOM_FILTERED_TO));
		AreaGroupLevel = level <= ZOOM_LEVEL1_TO ? 1 : (level > ZOOM_LEVEL1_TO && level <= ZOOM_LEVEL2_TO) ? 2 : 3;
		IsPointsVisible = level > ZOOM_LEVELS_TO;
		IsDetailsVisible = level >= ZOOM_DETAILS_FROM && level <= ZOOM_DETAILS_TO;
	}

	async Task OnViewChanged()
	{
		// No lookups run while a search pin is being added or dragged, so map movement during that
		// gesture does not trigger queries.
		if (AddingSearchPin || DraggingSearchPin) return;
		var boundary = await GetViewPolygon(false);
		// The lookups use the same view polygon, taken once per idle event.
		await FindEntityPoints(boundary);
		await FindEventPoints(boundary);
		// The footprint is looked up only while shown: hiding it would also hide the legend of the
		// historical areas, which exclude it.
		if (ViewGeopoliticalFootprint)
		{
			await FindGeopoliticalPoints(boundary);
		}
	}

	async Task OnViewReset(MouseEventArgs args) => await ResetView();

	async Task OnViewResize(MouseEventArgs args)
	{
		// Flips between the primary and the larger layout. Listeners on the view service are
		// notified only when a delegate is attached.
		Metric.IsPrimaryView = !Metric.IsPrimaryView;
		if (ViewService.ViewChanged.HasDelegate)
		{
			await ViewService.ViewChanged.InvokeAsync(Metric.IsPrimaryView);
		}
	}

	async Task OnViewType(bool isRoadType)
	{
		ShowingRoadMap = isRoadType;
		await map.InteropObject.SetMapTypeId(isRoadType ? MapTypeId.Roadmap : MapTypeId.Hybrid);
	}

	async Task OnMenuToggled(MouseEventArgs args) => await ToggleViewMenu();

	void OnMenuFiltersToggled(MouseEventArgs args) => ToggleViewFilters();

	async Task OnPlaceInit(FocusEventArgs args)
	{
		// Created lazily on the first focus of the place input. Later focuses reuse the same
		// service and autocomplete, so the listener is added only once.
		if (placesService == null)
		{
			placesService = await PlacesService.CreateAsync(map.JsRuntime, mapPlace);
		}
		if (placesAutocomplete == null)
		{
			// Suggestions are limited to the map's restriction bounds, to geocode results and to
			// the name and geometry fields.
			placesAutocomplete = await Autocomplete.CreateAsync(map.JsRuntime, mapPlace, new AutocompleteOptions()
			{
				Bounds = mapOptions.Restriction.LatLngBounds,
				Fields = new[] { "name", "geometry" },
				Types = new[] { "geocode" }
			});
			await placesAutocomplete.AddListener("place_changed", async () => {
				await OnPlaceChanged();
			});
		}
	}

	async Task OnSiteReported(MouseEventArgs args)
	{
		// Area id "0" is passed to the report in place of a specific area.
		var report = await PrepareReport(Core.Models.Insight.Report.SitesInGeographicArea, areaId: "0");
		await OpenReport(report);
	}

	async Task OnPartReported(MouseEventArgs args)
	{
		var report = await PrepareReport(Core.Models.Insight.Report.ProductsInGeographicArea, areaId: "0");
		await OpenReport(report);
	}

	async Task OnRiskAnalyzed(MouseEventArgs args)
	{
		// Fetches the reports for the user's primary entities, using an empty string when there
		// are none, and maps them to report models. It keeps the first CompanyRiskRatings report
		// and gives it a single AreaId parameter of "0". If no report matches, null is passed on
		// to OpenReport.
		var report = DataService.Mapper.Map<IEnumerable<Core.Models.Insight.Report>>(
			await DataService.GetReport(PageContext!.UserProfile.PrimaryEntities ?? ""))
			.Where(v => v.Id == Core.Models.Insight.Report.CompanyRiskRatings)
			.Select(v => { v.Parameters = new [] { new Core.Models.Insight.RenderNameValue { Name = Core.Models.Insight.RenderParameter.AreaId.Name, Value = "0" }}; return v; })
			.FirstOrDefault();
		await OpenReport(report);
	}

	async Task OnPinAddStarted(MouseEventArgs args) => await ToggleSearchPin();

	[JSInvokable("PushpinAdded")]
	public async Task OnPinAddEnded(double x, double y)
	{
		// Acts only in pin-adding mode. Leaving that mode first also lets OnViewChanged run
		// lookups again.
		if (IsFullFeatured && AddingSearchPin)
		{
			await ToggleSearchPin(false);
			var zoom = await map.InteropObject.GetZoom();
			// Pixels are divided by 2^zoom to get world units. For example, at zoom 3 the scale is
			// 8, so x = 400 adds 50 world units to the west edge.
			var scale = Math.Pow(2, zoom);
			var bounds = await map.InteropObject.GetBounds();
			// At zoom 2 in the primary view the bounds are widened by 20 degrees of longitude on
			// each side before being projected.
			var extent = zoom == ZOOM_LEVEL1_TO && Metric.IsPrimaryView ? 20 : 0;
			var northeast = await map.InteropObject.FromLatLngToPoint( new LatLngLiteral { Lat = bounds.North, Lng = bounds.East + extent });
			var southwest = await map.InteropObject.FromLatLngToPoint(new LatLngLiteral { Lat = bounds.South, Lng = bounds.West - extent });
			// The view's top-left corner in world units is the southwest X with the northeast Y.
			// The pixel offset is added to that corner and the result converted back to latitude
			// and longitude.
			var latLng = await map.InteropObject.FromPointToLatLng(new Point { X = (x / scale) + southwest.X, Y = (y / scale) + northeast.Y });
			// Searches within a 100-mile radius. The last argument is true only when a search
			// shape already exists.
			await FindSitePoints(RestrictSearchShape(latLng), SEARCH_RADIUS_IN_MILES, searchShape != null);
		}
	}

	async Task OnPinDropped(MouseEvent e)
	{
		// A right-click searches at the clicked position only in full-featured mode outside
		// pin-adding mode. The event is stopped in every case.
		if (IsFullFeatured && !AddingSearchPin)
		{
			await FindSitePoints(RestrictSearchShape(e.LatLng), SEARCH_RADIUS_IN_MILES, true);
		}
		await e.Stop();
	}
}
