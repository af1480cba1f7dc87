/*
 * Handles user events on the map widget and loads the data layers for the current view. Search pin
 * drags, filter changes and place selection all lead back to FindSitePoints or
 * FilterSitePinsByCategories. Clicks and hovers on markers, lines, polygons and clusters open the
 * shared info box and info tip. The DraggingSearchPin and AddingSearchPin flags stop tips and
 * boxes from opening while the pin is being placed or moved. A tip click comes back from
 * JavaScript through OnInfoTipClicked, which replays the stored hover event as a box opening. The
 * Toggle*Shapes methods start background work that gets the view polygon and then fetches entity,
 * event or geopolitical data for it.
 */
using AutoMapper;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using OneOf;
using DraveRa.Core.Constants;
using DraveRa.Core.DataTransfers;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Models.Insight.Map;
using DraveRa.Core.Services;
using DraveRa.Core.Utility;
using DraveRa.Core.Views.Map.Google;
using DraveRa.Core.Views.Map.Google.Coordinates;
using DraveRa.Core.Views.Map.Google.Drawing;
using DraveRa.Core.Views.Map.Google.MarkerClusterer;
using DraveRa.Core.Views.Map.Google.Places;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.PdfExport;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Wkx;

namespace DraveRa.Insight.Wasm.Shared
{
    public partial class MapWidget : ComponentBase, IDisposable
    {
        #region Search Pin

        /// <summary>
        /// Runs on each drag step. It sets DraggingSearchPin so the tip handlers ignore hovers,
        /// moves the search pin to the pointer and hides any tip. If the pin has a context, it
        /// reopens the info box at the pointer so the box follows the pin.
        /// </summary>
        private async Task OnPinDragged(MouseEvent e, MarkerListable<SearchMarkerContext> target)
        {
            DraggingSearchPin = true;
            await ChangeSearchPin(target, e.LatLng).ConfigureAwait(true);
            await ToggleInfoTip(null).ConfigureAwait(true);
            if (TryGetContext(target, out ShapeContext mapEntity))
            {
                await ToggleInfoBox(mapEntity, e.LatLng).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// The drop point goes through RestrictSearchShape. When that returns a different point and
        /// a search layer exists, the marker and search pin are moved to the corrected point before
        /// the box closes. Sites are then searched again with an empty event id.
        /// </summary>
        private async Task OnPinDragEnded(MouseEvent e, MarkerListable<SearchMarkerContext> target)
        {
            DraggingSearchPin = false;

            LatLngLiteral location = RestrictSearchShape(e.LatLng);
            // Skipped when no search layer exists, so the marker stays where it was dropped.
            if (searchLayer is not null && location != e.LatLng)
            {
                await target.SetPosition(location).ConfigureAwait(true);
                await ChangeSearchPin(target, location).ConfigureAwait(true);
            }

            await ToggleInfoBox().ConfigureAwait(true);
            await FindSitePoints(eventId: "").ConfigureAwait(true);
        }

        /// <summary>
        /// Changes made by code (IsInteracted false) are ignored. So are changes that differ only
        /// in letter case; for example "Fire" to "fire" is ignored. A null value counts as empty,
        /// so a change from null to "" is also ignored.
        /// </summary>
        private async Task OnSearchTagsChanged(ChangedEventArgs args)
        {
            if (!args.IsInteracted)
            {
                return;
            }
            if ((args.Value ?? string.Empty).Equals(args.PreviousValue ?? string.Empty, StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }

            await FilterSitePinsByCategories().ConfigureAwait(true);
        }

        /// <summary>
        /// Compares the nullable tier with the current one, so null to null counts as no change.
        /// The pins are filtered again only when the value really changes.
        /// </summary>
        private async Task OnFilterTierChanged(bool? value)
        {
            if (siteTier == value)
            {
                return;
            }

            siteTier = value;
            await FilterSitePinsByCategories().ConfigureAwait(true);
        }

        /// <summary>
        /// Only changes the user makes to the category multi-select trigger a new filter.
        /// </summary>
        private async Task OnFilterCategoryChanged(MultiSelectChangeEventArgs<int[]> args)
        {
            if (!args.IsInteracted)
            {
                return;
            }

            await FilterSitePinsByCategories().ConfigureAwait(true);
        }
        #endregion

        #region Place Autocomplete

        private async Task OnPlaceChanged()
        {
            PlaceResult? place = await placesAutocomplete.GetPlace().ConfigureAwait(true);
            // A cleared or unnamed place resets the view.
            if (place is null || string.IsNullOrWhiteSpace(place?.Name))
            {
                await ResetView().ConfigureAwait(true);
            }
            else if (place?.Geometry is null)
            {
                // The place has a name but no geometry, so there is no location to search around.
                // A message is shown instead.
                await ShowMapMessage($"{place?.Name ?? "location"} is not found", true).ConfigureAwait(true);
            }
            else
            {
                // Searches around the place's location using the fixed SEARCH_RADIUS_IN_MILES.
                await FindSitePoints(place.Geometry.Location, SEARCH_RADIUS_IN_MILES).ConfigureAwait(true);
            }
        }

        #endregion

        #region Proximity Analysis

        private async Task OnProximityToggled()
        {
            await ToggleProximityPairs().ConfigureAwait(true);
        }

        #endregion

        #region Info Box & Tip

        /// <summary>
        /// Any tip is closed first. While a search pin is being added, the method returns without
        /// calling e.Stop. For markers, the box is anchored at the marker's stored position. For
        /// lines and polygons, it opens at the click point.
        /// </summary>
        private async Task OnInfoBoxOpened(MouseEvent e, OneOf<PolylineListable<SearchShapeContext>, MarkerListable<SearchMarkerContext>, MarkerListable<EntityMarkerContext>, MarkerListable<EventMarkerContext>, MarkerListable<SiteMarkerContext>, PolylineListable<ProximityLineContext>, PolygonListable<ForecastPolygonContext>, PolygonListable<AreaPolygonContext>> target)
        {
            await ToggleInfoTip(null).ConfigureAwait(true);
            if (AddingSearchPin)
            {
                return;
            }

            LatLngLiteral location = e.LatLng;
            Marker? marker = null;
            // TryGetMarker narrows the eight-way union to its four marker cases. T0 to T3 are the
            // search, entity, event and site markers, in the order of the out parameter's type.
            if (TryGetMarker(target, out OneOf<MarkerListable<SearchMarkerContext>, MarkerListable<EntityMarkerContext>, MarkerListable<EventMarkerContext>, MarkerListable<SiteMarkerContext>> geo))
            {
                if (geo.IsT0)
                {
                    marker = geo.AsT0;
                    location = geo.AsT0.Context.Position;
                }
                else if (geo.IsT1)
                {
                    marker = geo.AsT1;
                    location = geo.AsT1.Context.Position;
                }
                else if (geo.IsT2)
                {
                    marker = geo.AsT2;
                    location = geo.AsT2.Context.Position;
                }
                else if (geo.IsT3)
                {
                    marker = geo.AsT3;
                    location = geo.AsT3.Context.Position;
                }
            }

            if (TryGetContext(target, out ShapeContext mapEntity))
            {
                await ToggleInfoBox(mapEntity, location, marker).ConfigureAwait(true);
            }

            // Stops the map event once the box is handled.
            await e.Stop().ConfigureAwait(true);
        }

        private async Task OnInfoBoxClosed()
        {
            await ToggleInfoBox().ConfigureAwait(true);
        }

        /// <summary>
        /// Works like OnInfoBoxOpened, but it is also skipped during a drag and reads each marker's
        /// Draggable flag. Non-marker shapes keep the pointer location and draggable false. The
        /// type stays Unknown when no context is found.
        /// </summary>
        private async Task OnInfoTipOpened(MouseEvent e, OneOf<PolylineListable<SearchShapeContext>, MarkerListable<SearchMarkerContext>, MarkerListable<EntityMarkerContext>, MarkerListable<EventMarkerContext>, MarkerListable<SiteMarkerContext>, PolylineListable<ProximityLineContext>, PolygonListable<ForecastPolygonContext>, PolygonListable<AreaPolygonContext>> target)
        {
            if (AddingSearchPin || DraggingSearchPin)
            {
                return;
            }

            ShapeType type = ShapeType.Unknown;
            LatLngLiteral location = e.LatLng;
            bool draggable = false;
            Marker? marker = null;
            if (TryGetContext(target, out ShapeContext mapEntity))
            {
                type = mapEntity.Type;
            }
            if (TryGetMarker(target, out OneOf<MarkerListable<SearchMarkerContext>, MarkerListable<EntityMarkerContext>, MarkerListable<EventMarkerContext>, MarkerListable<SiteMarkerContext>> geo))
            {
                if (geo.IsT0)
                {
                    marker = geo.AsT0;
                    location = geo.AsT0.Context.Position;
                    draggable = geo.AsT0.Context.Draggable;
                }
                else if (geo.IsT1)
                {
                    marker = geo.AsT1;
                    location = geo.AsT1.Context.Position;
                    draggable = geo.AsT1.Context.Draggable;
                }
                else if (geo.IsT2)
                {
                    marker = geo.AsT2;
                    location = geo.AsT2.Context.Position;
                    draggable = geo.AsT2.Context.Draggable;
                }
                else if (geo.IsT3)
                {
                    marker = geo.AsT3;
                    location = geo.AsT3.Context.Position;
                    draggable = geo.AsT3.Context.Draggable;
                }
            }

            await ToggleInfoTip(type, location, draggable, marker).ConfigureAwait(true);

            // Only non-draggable items get a clickable tip. The hover event is kept, and the JS
            // helper sends clicks on the tip element back to InfoTipClicked through objRef.
            if (!draggable)
            {
                infoTipEvent = new (e, target); // prepare to respond when the tip is clicked
                await JsRuntime.InvokeVoidAsync("WasmUiHelper.prepareMapInfoTip", infoTip.Guid, "marker-tooltip", objRef, "InfoTipClicked").ConfigureAwait(true);
            }
            await e.Stop().ConfigureAwait(true);
        }

        /// <summary>
        /// Called from JavaScript when the prepared tip is clicked. It replays the last stored
        /// hover event, so clicking the tip opens the same box as clicking the item. It does
        /// nothing if no event has been stored.
        /// </summary>
        [JSInvokable("InfoTipClicked")]
        public async Task OnInfoTipClicked()
        {
            if (infoTipEvent.e is not null)
            {
                await OnInfoBoxOpened(infoTipEvent.e, infoTipEvent.target).ConfigureAwait(true);
            }
        }

        private async Task OnInfoTipClosed()
        {
            await ToggleInfoTip().ConfigureAwait(true);
        }

        // When hover/click on the markers inside a cluster group
        private async Task OnClusterInfoBoxOpened(Core.Views.Map.Google.MarkerClusterer.ClusterEvent e)
        {
            await ToggleInfoTip(null).ConfigureAwait(true);

            // In full-featured mode while adding a pin, a cluster click places the pin at the
            // cluster center, corrected by RestrictSearchShape, and ends add mode. It then
            // searches from there, adding to the results when a search shape already exists.
            // Otherwise the map zooms to the cluster's bounds.
            if (IsFullFeatured && AddingSearchPin)
            {
                await ToggleSearchPin(isSet: false).ConfigureAwait(true);
                await FindSitePoints(RestrictSearchShape(e.Center), SEARCH_RADIUS_IN_MILES, doAdd: searchShape is not null)
                    .ConfigureAwait(true);
            }
            else
            {
                await ViewBounds(e.Bounds).ConfigureAwait(true);
            }
            await e.Stop().ConfigureAwait(true);
        }

        // When hover over a cluster circle
        private async Task OnClusterInfoTipOpened(Core.Views.Map.Google.MarkerClusterer.ClusterEvent e, ShapeType type = ShapeType.Unknown)
        {
            if (AddingSearchPin || DraggingSearchPin)
            {
                return;
            }
            // Empty clusters get no tip.
            if (e.Size == 0)
            {
                return;
            }

            // A Size of 3 with type Unknown gives "Click to view the 3 items". For a known type,
            // the lower-case enum name follows the count, with "s" added only when Size is above
            // 1.
            await ToggleInfoTip(e.Center, $"Click to view the {e.Size}{(type == ShapeType.Unknown ? " items" : $" {type.ToString().ToLower()}" + (e.Size > 1 ? "s" : string.Empty))}").ConfigureAwait(true);
            await e.Stop().ConfigureAwait(true);
        }

        #endregion

        #region Entity Data

        /// <summary>
        /// Loads only in full-featured mode or when points are visible. The conflict and shipping
        /// flags are passed as filters. GeoEntity rows are mapped to MapPoint with AutoMapper
        /// before the pins are built.
        /// </summary>
        private async Task FindEntityPoints(string boundary)
        {
            if (IsFullFeatured || IsPointsVisible)
            {
                IMapper mapper = DataService.Mapper;
                IEnumerable<GeoEntity> geoPoints = await DataService.GetGeoEntity(boundary, viewEntityConflicts, viewEntityShippings, IsPointsVisible).ConfigureAwait(true);
                await PrepareEntityPins(mapper.Map<IEnumerable<MapPoint>>(geoPoints)).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Starts a task from an async lambda and returns at once. That Task completes when the
        /// lambda first yields, so the load cannot be awaited or its exceptions observed here.
        /// </summary>
        private void ToggleEntityShapes()
        {
            new Task(async () =>
            {
                string boundary = await GetViewPolygon(isFull: false).ConfigureAwait(true);
                await FindEntityPoints(boundary).ConfigureAwait(true);
            }).Start();
        }

        #endregion

        #region Event Data

        /// <summary>
        /// Works in three stages. Forecast areas load only in full-featured mode. Incident pins
        /// load in full-featured mode or when points are visible. Then one history branch is picked
        /// from the feature and visibility flags.
        /// </summary>
        private async Task FindEventPoints(string boundary)
        {
            if (IsFullFeatured)
            {
                // Forecast areas
                IMapper mapper = DataService.Mapper;
                IEnumerable<ForecastIncident> forecastIncidents = await DataService.GetForecastIncident(boundary, viewSitesWithDisaster, viewSitesNoDisaster).ConfigureAwait(true);
                await PrepareForecastAreas(mapper.Map<IEnumerable<AreaGroup>>(forecastIncidents)).ConfigureAwait(true);
            }

            // Incident points
            if (IsFullFeatured || IsPointsVisible)
            {
                IMapper mapper = DataService.Mapper;
                IEnumerable<GeoIncident> incidents = await DataService.GetGeoIncident(boundary, viewSitesWithDisaster, viewSitesNoDisaster).ConfigureAwait(true);
                await PrepareIncidentPins(mapper.Map<IEnumerable<MapPoint>>(incidents)).ConfigureAwait(true);
            }

            // Incident areas / heat map
            if (IsFullFeatured && !viewHistoricalDisaster)
            {
                await ToggleViewLegend(false).ConfigureAwait(true);
                await HideLayer(historyAreas).ConfigureAwait(true);
                await HideLayer(historyLayer).ConfigureAwait(true);
            }
            else if (IsAreasVisible)
            {
                await HideLayer(historyLayer).ConfigureAwait(true);
                IMapper mapper = DataService.Mapper;
                IEnumerable<GeoGroup> geoAreas = await DataService.GetGeoArea(boundary, AreaGroupLevel, EveryCloudLayerType.TYP_INCIDENT).ConfigureAwait(true);
                await PrepareIncidentAreas(mapper.Map<IEnumerable<AreaGroup>>(geoAreas)).ConfigureAwait(true);
            }
            else if (IsPointsVisible)
            {
                await ToggleViewLegend(false).ConfigureAwait(true);
                await HideLayer(historyAreas).ConfigureAwait(true);
                IMapper mapper = DataService.Mapper;
                IEnumerable<GeoIncident> incidents = await DataService.GetHistoryIncident(boundary).ConfigureAwait(true);
                await PrepareHistoricalPins(mapper.Map<IEnumerable<MapPoint>>(incidents)).ConfigureAwait(true);
            }
        }

        private void ToggleEventShapes()
        {
            new Task(async () =>
            {
                string boundary = await GetViewPolygon(isFull: false).ConfigureAwait(true);
                await FindEventPoints(boundary).ConfigureAwait(true);
            }).Start();
        }

        #endregion

        #region Geopolitical Data

        private async Task FindGeopoliticalPoints(string boundary)
        {
            // Same branch order as the history layers. In full-featured mode with the footprint
            // off, the geopolitical areas and legend are hidden. Otherwise they load when areas
            // are visible, or are hidden when only points are visible.
            if (IsFullFeatured && !viewGeopoliticalFootprint)
            {
                await ToggleViewLegend(false).ConfigureAwait(true);
                await HideLayer(geopolitAreas).ConfigureAwait(true);
            }
            else if (IsAreasVisible)
            {
                IMapper mapper = DataService.Mapper;
                IEnumerable<GeoGroup> geoAreas = await DataService.GetGeoArea(boundary, AreaGroupLevel, EveryCloudLayerType.TYP_GEOPOLITICAL).ConfigureAwait(true);
                await PrepareGeopoliticalAreas(mapper.Map<IEnumerable<AreaGroup>>(geoAreas)).ConfigureAwait(true);
            }
            else if (IsPointsVisible)
            {
                await ToggleViewLegend(false).ConfigureAwait(true);
                await HideLayer(geopolitAreas).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Runs in the background the same way as ToggleEntityShapes, so callers cannot await it.
        /// </summary>
        private void ToggleGeopoliticalShapes()
        {
            new Task(async () =>
            {
                string boundary = await GetViewPolygon(isFull: false).ConfigureAwait(true);
                await FindGeopoliticalPoints(boundary).ConfigureAwait(true);
            }).Start();
        }
        #endregion

        /// <summary>
        /// Loads forecast data for one event and uses only the first group and that group's first
        /// area. It returns early, with no pin placed, when either is missing. Otherwise it resets
        /// the search pin at the given coordinates and fits the view to the area's shape.
        /// </summary>
        public async Task FindForecastArea(double latitude, double longitude, short radius, string eventId)
        {
            IMapper mapper = DataService.Mapper;
            IEnumerable<ForecastIncident> forecastIncidents = await DataService.GetForecastIncident(eventId).ConfigureAwait(true);
            IEnumerable<AreaGroup> groups = mapper.Map<IEnumerable<AreaGroup>>(forecastIncidents);
            if (groups is null || !groups.Any())
            {
                return;
            }

            AreaGroup group = groups.First();
            if (!group.Areas.Any())
            {
                return;
            }

            LatLngLiteral location = new (latitude, longitude);
            // A radius of 0 falls back to SEARCH_RADIUS_IN_MILES. The miles value is converted to
            // meters, so a radius of 5 becomes about 8046.7 meters.
            await PrepareSearchPin(location, Spherical.ConvertDistance(radius == 0 ? SEARCH_RADIUS_IN_MILES : radius, Spherical.DistanceUnit.Mile, Spherical.DistanceUnit.Meter), doReset: true).ConfigureAwait(true);
            // The WKT of the first area is parsed and turned into paths. T0 holds several paths,
            // as from a polygon with rings or several parts, and T1 holds a single path.
            OneOf<IEnumerable<IEnumerable<LatLngLiteral>>, IEnumerable<LatLngLiteral>> points = PreparePaths(Geometry.Deserialize<WktSerializer>(group.Areas.First().AreaWkt));
            if (points.IsT0)
            {
                // With several paths, only the last one sets the view bounds.
                await ViewBounds(points.AsT0.Last()).ConfigureAwait(true);
            }
            else
            {
                await ViewBounds(points.AsT1).ConfigureAwait(true);
            }
        }
    }
}
