/*
 * Resets, toggles and search helpers for the map widget. A site search turns a centre and a mile
 * radius into metres, places the search pin and shape, writes the shape's path as a WKT polygon
 * and asks DataService for the sites inside it; those results, mapped to MapPoint, filter the site
 * pins. ResetView reloads or unfilters the site pins and then, except on first render, clears
 * search state, layers, popups and menus and zooms out. The toggle methods flip or force boolean
 * state fields and mirror them into map controls and cursors. TryGetContext and TryGetMarker
 * unwrap the eight-way map-object union.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using TimeZoneConverter;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.JSInterop;
using OneOf;
using Wkx;

using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.CircularGauge;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.DataVizCommon;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Lists;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Sparkline;

using DraveRa.Core.Models;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Models.Insight.Map;
using DraveRa.Core.Services.Insight;
using DraveRa.Core.Utility;
using DraveRa.Core.Views.Map;
using DraveRa.Core.Views.Map.Google;
using DraveRa.Core.Views.Map.Google.Coordinates;
using DraveRa.Core.Views.Map.Google.Controls;
using DraveRa.Core.Views.Map.Google.Drawing;
using static DraveRa.Insight.Wasm.Resources;
using Point = Wkx.Point;

namespace DraveRa.Insight.Wasm.Shared
{
    public partial class MapWidget : ComponentBase, IDisposable
    {
        public async Task FindSitePoints(double latitude, double longitude, short radius, string eventId)
        {
            LatLngLiteral center = new LatLngLiteral(latitude, longitude);

            // Convert from miles to meter
            int radiusInMiles = radius == 0 ? SEARCH_RADIUS_IN_MILES : radius;
            // A radius of 0 falls back to SEARCH_RADIUS_IN_MILES; otherwise the short is widened
            // to int. For example, 5 miles converts to about 8046.72 metres, with 3 passed as the
            // precision argument.
            var searchRadius = Spherical.ConvertDistance(radiusInMiles, Spherical.DistanceUnit.Mile, Spherical.DistanceUnit.Meter, 3);

            // The pin and search shape must exist before the lookup, because the
            // parameterless-path overload reads the boundary from searchShape. Passing true here
            // matches the private overload called with doAdd false.
            await PrepareSearchPin(center, searchRadius, true);
            // The eventId is forwarded so the lookup can be scoped to an event and can trigger the
            // filter reset below.
            await FindSitePoints(eventId);
        }
        private async Task FindSitePoints(DraveRa.Core.Views.Map.Google.Coordinates.LatLngLiteral location, int radius, bool doAdd = false)
        {
            // Unlike the public overload, this one has no zero-radius fallback, so a radius of 0
            // miles gives a 0-metre search area.
            var searchRadius = Spherical.ConvertDistance(radius, Spherical.DistanceUnit.Mile, Spherical.DistanceUnit.Meter, 3);

            // The flag is inverted, so doAdd true reaches PrepareSearchPin as false.
            await PrepareSearchPin(location, searchRadius, !doAdd);
            await FindSitePoints();
        }

        private async Task FindSitePoints(string eventId = "")
        {
            // Only an event-scoped search clears the tag and category filters and closes the view
            // menu. A plain area search keeps whatever filters the user has set.
            if (!string.IsNullOrWhiteSpace(eventId))
            {
                ResetViewFilters();

                await ToggleViewMenu(false);
            };

            // Get sites/facilities near the search area
            var geoSites = await DataService.GetGeoSite(await GetSearchBoundary(), eventId);
            // The search area comes from the current search shape's path, so PrepareSearchPin must
            // have built it first.
            await FilterSitePinsByPoints(DataService.Mapper.Map<IEnumerable<MapPoint>>(geoSites));
        }

        // Reset everything
        private async Task ResetView(bool firstRender = false)
        {
            // Get a list of sites without filtering
            if (siteLayer is null || siteLayer.Markers.Count == 0)
            {
                // Empty boundary and event arguments request every site. This branch runs when no
                // site pins exist yet, such as on first render.
                var sites = await DataService.GetGeoSite(string.Empty, string.Empty);
                await PrepareSitePins(DataService.Mapper.Map<IEnumerable<MapPoint>>(sites));
            }
            else
            {
                // When pins already exist, passing null to the filter is used instead of fetching
                // again.
                await FilterSitePinsByPoints(null);
            }

            // On first render only the site pins are set up; the search, popup and menu state
            // below is left at its initial values.
            if (firstRender) { return; }

            // Clear buffered search results
            if (IsFullFeatured)
            {
                searchPlace = string.Empty;
                viewSitesWithDisaster = true;
                viewSitesNoDisaster = false;
                viewHistoricalDisaster = false;
                viewEntityConflicts = true;
                viewEntityShippings = true;
            }

            AddingSearchPin = false;
            DraggingSearchPin = false;
            ShowingProximity = false;
            await ResetLayer(searchLayer);
            await ToggleInfoBox(null);
            await ToggleInfoTip(null);
            await ToggleSearchPin(false);
            await ToggleSiteMenu(false);
            await ToggleViewMenu(false);

            // Zoom level 2 is the fixed reset zoom applied after every non-first-render reset.
            await map.InteropObject.SetZoom(2);
        }

        /// <summary>
        /// Reset view filters
        /// </summary>
        private void ResetViewFilters()
        {
            searchTags = string.Empty;
            // The change flag returned here is ignored, so callers must refilter pins themselves
            // if needed.
            ResetCategoryFilters();
        }
        /// <summary>
        /// Reset category filters
        /// </summary>
        private bool ResetCategoryFilters()
        {
            // The number of measures decides how many of the three category filters apply: one
            // measure resets only filterCategory1, two add filterCategory2, and three or more also
            // reset filterCategory3.
            int count = Metric.Measures.Count();
            bool hasChanged = false;

            if (siteTier is not null)
            {
                siteTier = null;
                hasChanged = true;
            }

            if (count > 0)
            {
                // Only the length is compared, so a filter holding as many entries as Values1
                // counts as complete. For example, 3 of 5 selected, or a null filter (length 0),
                // is replaced with all 5 Group1Value entries and marks a change.
                if ((filterCategory1?.Length ?? 0) < Metric.Values1.Count)
                {
                    filterCategory1 = Metric.Values1.Select(v => v.Group1Value).ToArray();
                    hasChanged = true;
                }
                if (count > 1)
                {
                    if ((filterCategory2?.Length ?? 0) < Metric.Values2.Count)
                    {
                        filterCategory2 = Metric.Values2.Select(v => v.Group1Value).ToArray();
                        hasChanged = true;
                    }
                }
                if (count > 2)
                {
                    if ((filterCategory3?.Length ?? 0) < Metric.Values3.Count)
                    {
                        filterCategory3 = Metric.Values3.Select(v => v.Group1Value).ToArray();
                        hasChanged = true;
                    }
                }
            }
            // True when siteTier was cleared or any category filter was refilled; ToggleViewMenu
            // uses this to decide whether pins need refiltering.
            return hasChanged;
        }

        private async Task ToggleInfoBox(ShapeContext context = null, LatLngLiteral? location = null, Marker? anchor = null)
        {
            if (infoBox is null)
            {
                return;
            }

            // A null context closes the box. A typed shape shows a loading message first and then
            // fills in details. An Unknown shape shows its label only if the label is not blank;
            // otherwise the box is left as it is.
            if (context is null)
            {
                await infoBox.Close();
            }
            else if (context.Type != ShapeType.Unknown)
            {
                await infoBox.SetOptions(new()
                {
                    Content = MarkupProcess(Messages.LoadingData.Value),
                    Position = location,
                    MaxWidth = 440
                });
                // The box is opened with the loading content before awaiting PrepareShapeDetails,
                // so the user sees it while the details load.
                await infoBox.Open(map.InteropObject, anchor);

                await PrepareInfoBox(location, await PrepareShapeDetails(context));
            }
            else if (!string.IsNullOrWhiteSpace(context.Label))
            {
                await infoBox.SetOptions(new()
                {
                    Content = context.Label,
                    Position = location,
                });
                await infoBox.Open(map.InteropObject, anchor);
            }
        }
        /// <summary>
        /// Unlike the overload below, this one does not check infoTip for null and opens it without
        /// an anchor.
        /// </summary>
        private async Task ToggleInfoTip(LatLngLiteral location, string content)
        {
            await infoTip.SetOptions(new()
            {
                Content = MarkupTooltip(content),
                Position = location,
            });
            await infoTip.Open(map.InteropObject, null);
        }
        private async Task ToggleInfoTip(ShapeType? type = null, LatLngLiteral? location = null, bool? isDraggable = false, Marker? anchor = null)
        {
            if (infoTip is null)
            {
                return;
            }
            else if (type is null)
            {
                await infoTip.Close();
            }
            else
            {
                // The type name is lowercased before "entity" is removed, so a type named Entity
                // followed by a word yields just that word. Unknown gives "Click to view details",
                // and a draggable target appends the drag hint.
                await infoTip.SetOptions(new()
                {
                    Content = MarkupTooltip(
                        $"Click to view {(type == ShapeType.Unknown ? string.Empty : $"{type.ToString()?.ToLower().Replace("entity", string.Empty)} ")}details" + (isDraggable.GetValueOrDefault() ? " or Drag for changing position" : string.Empty)),
                    Position = location,
                });
                // Prevent from showing "content window"
                await infoTip.Open(map.InteropObject, anchor);
            }
        }

        private async Task ToggleSearchPin(bool? isSet = null)
        {
            // A null argument toggles the state. AddingSearchPin is set first because both cursors
            // below are derived from it.
            AddingSearchPin = isSet ?? !AddingSearchPin;
            string cursor = AddingSearchPin ? "crosshair" : string.Empty;
            // An empty DraggableCursor is used to leave pin-adding mode.
            await map.InteropObject.SetOptions(new MapOptions { DraggableCursor = cursor });

            cursor = AddingSearchPin ? "crosshair" : "pointer";
            // Every interactive layer gets the same cursor, so the crosshair shows over all shapes
            // while a pin is being placed.
            await SetLayerCursor(searchLayer, cursor);
            await SetLayerCursor(entityLayer, cursor);
            await SetLayerCursor(eventLayer, cursor);
            await SetLayerCursor(proximityLayer, cursor);
            await SetLayerCursor(forecastAreas, cursor);
            await SetLayerCursor(historyAreas, cursor);
            await SetLayerCursor(historyLayer, cursor);
        }
        private async Task ToggleProximityPairs(bool? isKept = null)
        {
            ShowingProximity = isKept ?? !ShowingProximity;
            // Filtering counts as active whenever FilteredSites has any entries.
            var isFiltered = FilteredSites.Count > 0;
            // Proximity pairs are fetched lazily on the first toggle, for the current view
            // polygon. They start visible only when showing is on and no site filter is active.
            if (proximityLayer is null)
            {
                var siteProximity = await DataService.GetSiteProximity(await GetViewPolygon(true), true, true);
                await PrepareProximityPairs(DataService.Mapper.Map<IEnumerable<MapLine>>(siteProximity), ShowingProximity && !isFiltered);
            }
            // With a filter active, FilterProximityPairs decides which pairs are shown. It returns
            // how many matched, and a message appears only when that count is above zero.
            if (isFiltered)
            {
                int count = await FilterProximityPairs(ShowingProximity);
                if (count > 0)
                    await ShowMapMessage(MarkupSearch("relationship", count), false);
            }
        }
        private async Task ToggleSiteMenu(bool isSet) => await map.InteropObject.ToggleControl(ControlPosition.TopLeft, mapAnalysis, isSet);
        /// <summary>
        /// Display the view menu
        /// </summary>
        /// <param name="isSet">boolean value to force set (>= 0) or reset the open/close state (0) of the menu</param>
        private async Task ToggleViewMenu(bool? isSet = null)
        {
            // A non-null argument forces the menu state; null flips it.
            if (isSet is not null)
            {
                ShowingViewMenu = (bool)isSet;
            }
            else
            {
                ShowingViewMenu = !ShowingViewMenu;
            }

            // Auto open filters when the View Menu is open
            if (ShowingViewMenu)
            {
                ShowingViewFilters = true;
            }

            // ResetCategoryFilters runs on every call because it is the left operand. Pins are
            // refiltered only when something changed and the menu ends up closed.
            if (ResetCategoryFilters() && !ShowingViewMenu)
            {
                await FilterSitePinsByCategories();
            }
            // The mapView control's visibility follows ShowingViewMenu after all state changes
            // above.
            await map.InteropObject.ToggleControl(ControlPosition.RightTop, mapView, ShowingViewMenu);
        }
        /// <summary>
        /// Display the filters
        /// </summary>
        /// <param name="isSet">boolean value to force set (>= 0) or reset the open/close state (0) of the menu</param>
        private void ToggleViewFilters(bool? isSet = null)
        {
            if (isSet is not null)
            {
                ShowingViewFilters = (bool)isSet;
            }
            else
            {
                ShowingViewFilters = !ShowingViewFilters;
            }
        }
        private async Task ToggleViewLegend(bool isSet) => await map.InteropObject.ToggleControl(ControlPosition.BottomRight, mapLegend, isSet);

        /// <summary>
        /// Try to get a context (base type of all map objects) from a map object
        /// </summary>
        private static bool TryGetContext(OneOf<PolylineListable<SearchShapeContext>, MarkerListable<SearchMarkerContext>, MarkerListable<EntityMarkerContext>, MarkerListable<EventMarkerContext>, MarkerListable<SiteMarkerContext>, PolylineListable<ProximityLineContext>, PolygonListable<ForecastPolygonContext>, PolygonListable<AreaPolygonContext>>? target, out ShapeContext? context)
        {
            context = null;

            // Both a null union and a union whose held value is null return false with context
            // null.
            if (target?.Value is null)
            {
                return false;
            }

            // Each of the eight cases exposes a Context of a ShapeContext-derived type, so the
            // branches differ only in which case they read.
            if (target.Value.IsT0)
            {
                context = target.Value.AsT0.Context;
            }
            else if (target.Value.IsT1)
            {
                context = target.Value.AsT1.Context;
            }
            else if (target.Value.IsT2)
            {
                context = target.Value.AsT2.Context;
            }
            else if (target.Value.IsT3)
            {
                context = target.Value.AsT3.Context;
            }
            else if (target.Value.IsT4)
            {
                context = target.Value.AsT4.Context;
            }
            else if (target.Value.IsT5)
            {
                context = target.Value.AsT5.Context;
            }
            else if (target.Value.IsT6)
            {
                context = target.Value.AsT6.Context;
            }
            else if (target.Value.IsT7)
            {
                context = target.Value.AsT7.Context;
            }

            if (context is not null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Try get a marker from a map object
        /// </summary>
        private static bool TryGetMarker(OneOf<PolylineListable<SearchShapeContext>, MarkerListable<SearchMarkerContext>, MarkerListable<EntityMarkerContext>, MarkerListable<EventMarkerContext>, MarkerListable<SiteMarkerContext>, PolylineListable<ProximityLineContext>, PolygonListable<ForecastPolygonContext>, PolygonListable<AreaPolygonContext>>? target, out OneOf<MarkerListable<SearchMarkerContext>, MarkerListable<EntityMarkerContext>, MarkerListable<EventMarkerContext>, MarkerListable<SiteMarkerContext>> marker)
        {
            marker = default;

            if (target?.Value is null)
            {
                return false;
            }

            // Only cases T1 to T4 are markers. Polyline and polygon cases leave marker at its
            // default and return false.
            if (target.Value.IsT1)
            {
                marker = target.Value.AsT1;
            }
            else if (target.Value.IsT2)
            {
                marker = target.Value.AsT2;
            }
            else if (target.Value.IsT3)
            {
                marker = target.Value.AsT3;
            }
            else if (target.Value.IsT4)
            {
                marker = target.Value.AsT4;
            }

            if (marker.Value is not null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Wkx points take X then Y, so longitude goes first and latitude second, as WKT expects.
        /// The result is the boundary string sent to DataService.GetGeoSite.
        /// </summary>
        private async Task<string> GetSearchBoundary() => (new Polygon(
            (await searchShape.GetPath()).Select(p => new Point(p.Lng, p.Lat))
        )).SerializeString<WktSerializer>();

        /// <summary>
        /// Update the state of search pin according to its order
        /// </summary>
        private async Task ChangeSearchPin(MarkerListable<SearchMarkerContext> pin, LatLngLiteral location)
        {
            // First throws if no marker in searchLayer is flagged IsFirst. The comparison decides
            // whether the moved pin is the origin pin or the second pin.
            bool isFirst = pin == searchLayer.Markers.First(v => v.Value.Context.IsFirst).Value;
            double distance = default;
            // Moving the only pin rebuilds it at the new location with the default search radius
            // converted to metres.
            if (isFirst && searchLayer.Markers.Count == 1)
            {
                await PrepareSearchPin(location, Spherical.ConvertDistance(SEARCH_RADIUS_IN_MILES, Spherical.DistanceUnit.Mile, Spherical.DistanceUnit.Meter, 3), false);
            }
            if (!isFirst)
            {
                // For the second pin, the shape is rebuilt before the position update, with
                // distance still at its default of zero.
                await PrepareSearchShape(isFirst, distance);
            }

            pin.Context.Position = new LatLngLiteral(location.Lat, location.Lng);
            if (searchLayer.Markers.Count == 2)
            {
                // With two pins, the distance comes from the search shape's context, and 0 is used
                // when it is null. The origin pin is labelled with its location and the second pin
                // with that distance.
                distance = searchShape.Context.Distance.GetValueOrDefault();
                pin.Context.Label = isFirst ? MarkupLocation(infoBox.Guid, location) : MarkupDistance(infoBox.Guid, distance);
            }
            else
            {
                pin.Context.Label = MarkupLocation(infoBox.Guid, location);
            }

            // The origin pin's shape is rebuilt after its position and label are updated, so it
            // reflects the new location.
            if (isFirst)
            {
                await PrepareSearchShape(isFirst, distance);
            }
        }
    }
}
