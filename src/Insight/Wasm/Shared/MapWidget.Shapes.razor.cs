/*
 * Turns map data into drawn shapes for the map widget and manages the map view. Proximity lines
 * arrive as MapLine records. Each gets a style and a curved path, and the lines are synced into
 * proximityLayer with click and hover handlers that open the info box or the tooltip.
 * PrepareShapeDetails fetches detail data for a shape context by its type and renders it as
 * markup. Style lookup and z-index ordering give each shape context type its look and stacking.
 * The view helpers read the map's zoom and bounds to build a WKT rectangle, fit the map to bounds,
 * and hide or clear layers together with their clusterers and the search shape.
 */
using AutoMapper;

using Blazored.LocalStorage;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using DraveRa.Core.Models.Insight;
using DraveRa.Core.Models.Insight.Map;
using DraveRa.Core.Services.Insight;
using DraveRa.Core.Utility;
using DraveRa.Core.Views.Map;
using DraveRa.Core.Views.Map.Google;
using DraveRa.Core.Views.Map.Google.Drawing;
using DraveRa.Core.Views.Map.Google.MarkerClusterer;
using DraveRa.Core.Views.Map.Google.MarkerSpiderfier;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Wkx;
using LatLngLiteral = DraveRa.Core.Views.Map.Google.Coordinates.LatLngLiteral;
using LatLngBoundsLiteral = DraveRa.Core.Views.Map.Google.Coordinates.LatLngBoundsLiteral;

namespace DraveRa.Insight.Wasm.Shared
{
    public partial class MapWidget
    {
        #region[Shape]
        #region[Proximity]
        /// <summary>
        /// Does nothing when lines is null or empty, so an existing proximityLayer is left as it
        /// is. isSet decides whether the new polylines start visible and whether a result-count
        /// message is shown.
        /// </summary>
        private async Task PrepareProximityPairs(IEnumerable<MapLine> lines, bool isSet)
        {
            if (lines is not null && lines.Any())
            {
                // SyncAsync receives the current layer, the polyline options and contexts keyed by
                // line Id, and the event handlers, and its result replaces proximityLayer. Because
                // the dictionary is keyed by Id, two lines with the same Id make ToDictionary
                // throw an ArgumentException.
                proximityLayer = await PolylineList<ProximityLineContext>.SyncAsync(proximityLayer,
                    map.JsRuntime,
                    lines.Select(v =>
                    {
                        // Subcontractor lines use palette 0 and all other lines palette 1, always
                        // with group 1, the first style of that palette. The MapLine itself is
                        // mutated so the options below can read e.Style, and ToArray makes every
                        // assignment run before the dictionary is built.
                        v.Style = GetShapeStyle<ProximityLineContext>((!v.IsSubcontractor) ? 1 : 0, 1L);
                        return v;
                    }).ToArray().ToDictionary(
                    e => e.Id,
                    e =>
                    {
                        // The path is a curve from PreparePath rather than a straight segment, so
                        // Geodesic is off, and the z-index puts proximity lines at 16000.
                        PolylineOptions ops = new()
                        {
                            Clickable = true,
                            Cursor = "pointer",
                            Draggable = false,
                            Editable = false,
                            Geodesic = false,
                            Map = map.InteropObject,
                            Path = PreparePath(e),
                            StrokeColor = e.Style.Color,
                            StrokeOpacity = e.Style.Opacity,
                            StrokeWeight = e.Style.Width,
                            Visible = isSet,
                            ZIndex = GetShapeZIndex<ProximityLineContext>()
                        };
                        // The context pairs the line's endpoint ids with label markup built from
                        // the info box Guid, the category and attributes text, and the distance.
                        return new Tuple<PolylineOptions, ProximityLineContext>(ops, new ProximityLineContext(e.FromId, e.ToId)
                        {
                            Label = MarkupProximity(infoBox.Guid, $"{e.Category} {e.Attributes}", e.Distance)
                        });
                    }),
                    new Dictionary<string, Action<MouseEvent, string, PolylineListable<ProximityLineContext>>>()
                    {
                        {
                            "click",
                            async (e, key, shape) =>
                            {
                                // These async lambdas are converted to Action delegates, so they
                                // run as async void and whoever raises the event cannot await
                                // them.
                                await OnInfoBoxOpened(e, shape);
                            }
                        },
                        {
                            "mouseover",
                            async (e, key, shape) =>
                            {
                                await OnInfoTipOpened(e, shape);
                            }
                        },
                        {
                            "mouseout",
                            async (e, key, shape) =>
                            {
                                // Mouseout closes the tooltip without needing the event, key or
                                // shape.
                                await OnInfoTipClosed();
                            }
                        }
                    }
                );

                if (isSet)
                {
                    // lines.Count() enumerates the input again, so a lazily built sequence is
                    // evaluated once more here.
                    await ShowMapMessage(MarkupSearch("relationship", lines.Count()), false);
                }
            }
        }
        #endregion

        /// <summary>
        /// Prepares the shape details  for each shape.
        /// </summary>
        /// <param name="context">The context.</param>
        private async Task<string> PrepareShapeDetails(ShapeContext context)
        {
            #region [Local Variables]
            // value stays 0 for every context except an area polygon. For an area, Measure is
            // truncated by the int cast (12.9 becomes 12) and passed to the area summary query.
            int value = 0;
            if (context is AreaPolygonContext area)
            {
                value = (int)area.Measure;
            }
            #endregion

            // Each type fetches its own detail data and renders it as markup, and entity and area
            // results are first mapped to view models with the data service's mapper. Any other
            // type yields an empty string with no data call.
            return context.Type switch
            {
                ShapeType.Entity => MarkupEntity((await DataService.GetStoryByEntity(context.Id)).Map<IEnumerable<Story>>(DataService.Mapper), Resources.Labels.OpenArticle.Value),
                ShapeType.Incident => MarkupIncident(await GetIncidentDetail(context.Id), Resources.Labels.OpenDisaster.Value),
                ShapeType.Site => MarkupSite(PageContext.UserProfile, await GetSiteDetail(context.Id), Metric.Palette),
                ShapeType.Forecast => MarkupForecast(await GetForecastDetail(context.Id), Resources.Labels.OpenDisaster.Value),
                ShapeType.Area => MarkupArea((await DataService.GetAreaSummaryById(context.Id, value)).Map<IEnumerable<AreaSummary>>(DataService.Mapper)),
                _ => string.Empty
            };
        }

        /// <summary>
        /// Prepares the report.
        /// </summary>
        /// <param name="reportId">The report identifier.</param>
        /// <param name="areaId">The area identifier.</param>
        private async Task<Report> PrepareReport(string reportId, string areaId)
        {
            // Loads the Analysis reports, keeps the first whose Id equals reportId, and gives it a
            // single area-id parameter. Null is returned when no report matches.
            return (await DataService.GetReport("Analysis", true))
                .Map<IEnumerable<Report>>(DataService.Mapper)
                .Where(v => v.Id == reportId)
                .Select(v =>
                {
                    // Parameters is replaced, not appended to, so any parameters the report
                    // already had are dropped.
                    v.Parameters = new RenderNameValue[]
                    {
                        new RenderNameValue()
                        { Name = RenderParameter.AreaId.Name, Value = areaId }
                    };
                    return v;
                })
                .FirstOrDefault();
        }

        private async Task OpenReport(Report report)
        {
            if (report is not null)
            {
                // The interactive parameters are written under the key action in local storage
                // before the JS helper is asked to open the interactive URL. A null report does
                // nothing.
                await LocalStorage.SetItemAsync("action", report.InteractiveParameters);
                await map.JsRuntime.InvokeVoidAsync("WasmUiHelper.openLink", report.InteractiveUrl);
            }
        }
        #endregion

        #region[Map]
        /// <summary>
        /// Builds the style.
        /// </summary>
        private static IEnumerable<MapTypeStyle> BuildStyle()
        {
            // Rules are handed to the builder in this order, and later rules refine earlier ones
            // for the same feature. For example, all points of interest are hidden and then their
            // geometry stroke is turned back on. Roads get saturation -100 and lightness 45.
            return new GoogleMapStyleBuilder()
                    .AddVisibility("all", "geometry.stroke", true)
                    .AddStyle("all", "labels.text.fill", (GoogleMapStyleVisibility)true, (GoogleMapStyleColor)"#9b9090")
                    .AddVisibility("all", "labels.text.stroke", false)

                    .AddColor("administrative", "labels.text.fill", "#817d7d")
                    .AddVisibility("administrative.neighborhood", "labels.text", false)
                    .AddVisibility("administrative.land_parcel", "labels.text", false)

                    .AddColor("landscape", "all", "#f2f2f2")

                    .AddVisibility("poi", "all", false)
                    .AddVisibility("poi", "geometry.stroke", true)
                    .AddColor("poi", "labels.text.fill", "#b8afaf")
                    .AddVisibility("poi.attraction", "labels.text", false)
                    .AddVisibility("poi.medical", "labels.text", false)

                    .AddStyle("road", "all", (GoogleMapStyleSaturation)(-100), (GoogleMapStyleLightness)45)
                    .AddStyle("road.highway", "all", (GoogleMapStyleVisibility)"simplified")
                    .AddStyle("road.highway", "geometry.stroke", (GoogleMapStyleVisibility)"simplified")
                    .AddVisibility("road.highway", "labels.text.stroke", false)
                    .AddVisibility("road.highway", "labels.icon", false)

                    .AddStyle("road.highway.controlled_access", "geometry.stroke", (GoogleMapStyleVisibility)"simplified", (GoogleMapStyleLightness)0, (GoogleMapStyleGamma)1)
                    .AddVisibility("road.highway.controlled_access", "labels.text.stroke", false)
                    .AddStyle("road.highway.controlled_access", "labels.icon", (GoogleMapStyleVisibility)"simplified")
                    .AddStyle("road.arterial", "geometry.stroke", (GoogleMapStyleVisibility)"simplified")
                    .AddVisibility("road.arterial", "labels.icon", false)
                    .AddStyle("road.local", "geometry.stroke", (GoogleMapStyleVisibility)"simplified")
                    .AddVisibility("road.local", "labels.icon", false)
                    .AddVisibility("transit", "all", false)

                    .AddStyle("water", "all", (GoogleMapStyleVisibility)true, (GoogleMapStyleColor)"#b0e3ee")
                    .AddColor("water", "geometry.fill", "#c9edf6")
                    .AddColor("water", "labels.text.fill", "#8daeb4")

                    .Build();
        }

        /// <summary>
        /// Gets the shape style.
        /// </summary>
        /// <typeparam name="TShapeContext">The type of the shape context.</typeparam>
        /// <param name="palette">The palette.</param>
        /// <param name="group">The group.</param>
        private static ShapeStyle GetShapeStyle<TShapeContext>(int palette = 0, long group = 1L) where TShapeContext : BaseShapeContext
        {
            // Styles are keyed by context type and palette, and group is 1-based, so group 1
            // selects styles[0]. A missing key, or a group outside 1 to Length (such as group 4
            // when a palette has 3 styles), falls back to a new default ShapeStyle.
            if (shapeStyles.TryGetValue((typeof(TShapeContext), palette), out var styles) && group >= 1L && group <= styles.Length)
            {
                return styles[group - 1L];
            }
            else
            {
                return new ShapeStyle();
            }
        }

        /// <summary>
        /// Gets the shape z index.
        /// </summary>
        /// <typeparam name="TShapeContext">The type of the shape context.</typeparam>
        private static int GetShapeZIndex<TShapeContext>() where TShapeContext : BaseShapeContext
        {
            // Higher values draw on top. From bottom to top in steps of 1000: other types at
            // 10000, forecasts, areas, entities, events, sites, proximity lines, and search
            // markers at 17000. Only an exact type match counts, so a derived context type falls
            // to 10000.
            var type = typeof(TShapeContext);
            if (type == typeof(ForecastPolygonContext))
            {
                return 11000;
            }
            else if (type == typeof(AreaPolygonContext))
            {
                return 12000;
            }
            else if (type == typeof(EntityMarkerContext))
            {
                return 13000;
            }
            else if (type == typeof(EventMarkerContext))
            {
                return 14000;
            }
            else if (type == typeof(SiteMarkerContext))
            {
                return 15000;
            }
            else if (type == typeof(ProximityLineContext))
            {
                return 16000;
            }
            else if (type == typeof(SearchMarkerContext))
            {
                return 17000;
            }
            else
            {
                return 10000;
            }
        }

        /// <summary>
        /// Gets the view bounds.
        /// </summary>
        /// <param name="isFull">if set to <c>true</c> [is full].</param>
        private async Task<(bool Full, LatLngBoundsLiteral Bounds)> GetViewBounds(bool? isFull = default)
        {
            // With no explicit choice, the view counts as full only when the current zoom equals
            // ZOOM_LEVEL1_TO.
            if (!isFull.HasValue)
            {
                isFull = await map.InteropObject.GetZoom() == ZOOM_LEVEL1_TO;
            }

            if (isFull.Value)
            {
                // A full view uses fixed world limits instead of the map's bounds. North and east
                // come from the limit constants, while south and west are written out as literals.
                return (true, new LatLngBoundsLiteral
                {
                    North = LIMIT_LATITUDE,
                    East = LIMIT_LONGITUDE,
                    South = -84.99,
                    West = -179.99
                });
            }
            else
            {
                // Otherwise the bounds are those of the map as displayed. East and west may fall
                // outside the longitude limit, which GetViewPolygon clamps.
                return (false, await map.InteropObject.GetBounds());
            }
        }

        /// <summary>
        /// Gets the view polygon.
        /// </summary>
        /// <param name="isFull">if set to <c>true</c> [is full].</param>
        private async Task<string> GetViewPolygon(bool? isFull = false)
        {
            // isFull defaults to false here, unlike in GetViewBounds, so the zoom check runs only
            // when null is passed explicitly.
            var bounds = (await GetViewBounds(isFull)).Bounds;

            var north = Math.Round(bounds.North, COORD_PRECISION);
            var south = Math.Round(bounds.South, COORD_PRECISION);
            // Only east and west are clamped to plus or minus LIMIT_LONGITUDE. North and south are
            // only rounded to COORD_PRECISION digits.
            var east = Math.Round(bounds.East > LIMIT_LONGITUDE ? LIMIT_LONGITUDE : bounds.East, COORD_PRECISION);
            var west = Math.Round(bounds.West < -LIMIT_LONGITUDE ? -LIMIT_LONGITUDE : bounds.West, COORD_PRECISION);

            // The ring runs northeast, northwest, southwest, southeast and back to northeast to
            // close it. Points are given as (longitude, latitude), and the polygon is serialized
            // as WKT text.
            return new Polygon(new List<Point>
            {
                new Point(east, north), new Point(west, north), new Point(west, south), new Point(east, south), new Point(east, north)
            }).SerializeString<WktSerializer>();
        }

        /// <summary>
        /// Prepares the path.
        /// </summary>
        /// <param name="line">The line.</param>
        private static IEnumerable<LatLngLiteral> PreparePath(MapLine line)
        {
            // Builds the curve from the two endpoints and the line's distance, then converts each
            // point to a map literal and materializes the result into an array.
            return Spherical.BezierCurve(
                    (line.FromLatitude, line.FromLongitude),
                    (line.ToLatitude, line.ToLongitude),
                    line.Distance
                ).Select(p => new LatLngLiteral(p.Latitude, p.Longitude)).ToArray();
        }

        /// <summary>
        /// A polygon yields one path from its exterior ring, and a multipolygon yields one path per
        /// member's exterior ring. Any other geometry yields an empty path, and interior rings are
        /// never used.
        /// </summary>
        private static OneOf.OneOf<IEnumerable<IEnumerable<LatLngLiteral>>, IEnumerable<LatLngLiteral>> PreparePaths(Geometry geometry)
        {
            if (geometry is Polygon polygon)
            {
                return PolygonPointsToLatLngLiteral(polygon.ExteriorRing.Points);
            }
            else if (geometry is MultiPolygon multi)
            {
                var paths = new List<LatLngLiteral[]>();
                foreach (var item in multi.Geometries)
                {
                    paths.Add(PolygonPointsToLatLngLiteral(item.ExteriorRing.Points));
                }
                return paths.ToArray();
            }
            else
            {
                return Array.Empty<LatLngLiteral>();
            }
        }

        /// <summary>
        /// Hides the layer.
        /// </summary>
        /// <param name="layer">The layer.</param>
        private async Task HideLayer(object layer)
        {
            // Null layers are ignored, and layers that are not IShapeList are left untouched, so
            // only shape lists are hidden.
            if (layer is null)
            {
                return;
            }

            if (layer is IShapeList shapes)
            {
                await shapes.HideAllAsync();
            }
        }

        /// <summary>
        /// Resets the layer.
        /// </summary>
        /// <param name="layer">The layer.</param>
        private async Task ResetLayer(object layer)
        {
            if (layer is null)
            {
                return;
            }

            // Reference checks find which known layer was passed so that its companion objects are
            // cleared first. The search shape is detached from the map, and the event and site
            // clusterers drop their markers.
            if (layer == searchLayer && searchShape is not null)
            {
                await searchShape.SetMap(null);
            }
            if (layer == eventLayer && eventClusterer is not null)
            {
                await eventClusterer.ClearMarkers();
            }
            if (layer == siteLayer && siteClusterer is not null)
            {
                await siteClusterer.ClearMarkers();
            }

            // Shape lists remove all their shapes with true passed to RemoveAllAsync, and a
            // spiderfier removes its markers. Any other object gets only the companion clearing
            // above.
            if (layer is IShapeList shapes)
            {
                await shapes.RemoveAllAsync(true);
            }
            else if (layer is MarkerSpiderfier markerSpiderfier)
            {
                await markerSpiderfier.RemoveAllMarkers();
            }
        }

        /// <summary>
        /// Views the bounds.
        /// </summary>
        /// <param name="bounds">The bounds.</param>
        private async Task ViewBounds(LatLngBoundsLiteral bounds)
        {
            // ToggleInfoBox runs before the fit. The fit leaves 150 pixels at the top, 10 at the
            // bottom, and no padding at the sides.
            await ToggleInfoBox();
            await map.InteropObject.FitBounds(bounds, new Padding
            {
                Top = 150,
                Right = 0,
                Bottom = 10,
                Left = 0
            });
        }
        #endregion
    }
}
