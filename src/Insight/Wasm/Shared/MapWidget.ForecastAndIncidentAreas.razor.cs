/*
 * Turns groups of areas into clickable map polygons, part of a widget whose other pieces draw the
 * map and show info boxes. Both methods flatten the groups and parse each area's WKT text into
 * geometry. They keep only polygons and multipolygons and key the polygon options by area id. The
 * result is reconciled against a stored polygon list field through PolygonList.SyncAsync, and the
 * synced list replaces that field. Click, mouseover and mouseout handlers route each shape to the
 * widget's info box and info tip methods. Incident areas also get a style per group and refresh
 * the area legend.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DraveRa.Core;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Models.Insight.Map;
using DraveRa.Core.Views.Map;
using DraveRa.Core.Views.Map.Google;
using DraveRa.Core.Views.Map.Google.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Navigations;
using Microsoft.AspNetCore.Authorization;
using Wkx;

namespace DraveRa.Insight.Wasm.Shared
{
    public partial class MapWidget : IDisposable
    {
        /// <summary>
        /// Areas are drawn into the forecastAreas field, with ForecastPolygonContext carrying only
        /// the area id.
        /// </summary>
        private async Task PrepareForecastAreas(IEnumerable<AreaGroup> groups)
        {
            // A null input returns before syncing, leaving the shapes already drawn on the map
            // unchanged; an empty one removes them.
            if (groups == null)
                return;

            // One style is computed once and shared by every forecast polygon, unlike incident
            // areas, which get a style per group.
            var style = GetShapeStyle<ForecastPolygonContext>(0, 1L);
            // ToDictionary keys by area id, so two kept areas with the same id throw
            // ArgumentException before anything is synced. The previous list is passed in so
            // SyncAsync can work from the shapes already on the map.
            this.forecastAreas = await PolygonList<ForecastPolygonContext>.SyncAsync(this.forecastAreas, map.JsRuntime, groups.SelectMany(v => v.Areas).Select(v =>
            {
                // Parsing writes Geometry onto the caller's area objects, so they keep the parsed
                // shape after this call. Areas whose geometry is not a polygon or multipolygon are
                // then dropped.
                v.Geometry = Geometry.Deserialize<WktSerializer>(v.AreaWkt);
                return v;
            }).Where(v => v.Geometry.GeometryType == GeometryType.Polygon || v.Geometry.GeometryType == GeometryType.MultiPolygon).ToArray().ToDictionary(e => e.Id, e =>
            new Tuple<PolygonOptions, ForecastPolygonContext>(new PolygonOptions()
            {
                Clickable = true,
                Cursor = "pointer",
                Draggable = false,
                Editable = false,
                FillColor = style.Color,
                FillOpacity = style.Opacity,
                Geodesic = false,
                Map = map.InteropObject,
                Paths = PreparePaths(e.Geometry),
                StrokeColor = style.Color,
                StrokeOpacity = style.StrokeOpacity,
                StrokeWeight = style.Width,
                Visible = true,
                ZIndex = GetShapeZIndex<ForecastPolygonContext>()
            }, new ForecastPolygonContext(e.Id))), new Dictionary<string, Action<MouseEvent, string, PolygonListable<ForecastPolygonContext>>>()
                {
                    {
                        "click", async (e, key, shape) =>
                        {
                            // A click opens the info box for the clicked shape.
                            await this.OnInfoBoxOpened(e, shape);
                        }
                    },
                    {
                        "mouseover", async (e, key, shape) =>
                        {
                            // Hovering opens the lighter info tip for the shape under the cursor.
                            await this.OnInfoTipOpened(e, shape);
                        }
                    },
                    {
                        "mouseout", async (e, key, shape) =>
                        {
                            // Leaving the shape closes the tip, whichever shape opened it.
                            await this.OnInfoTipClosed();
                        }
                    }
                });
        }

        /// <summary>
        /// Areas are drawn into the historyAreas field, tagged with the Distance measure in their
        /// context.
        /// </summary>
        private async Task PrepareIncidentAreas(IEnumerable<AreaGroup> groups)
        {
            // A null input returns early and also skips the legend refresh, so the legend keeps its
            // previous entries; an empty one removes the areas and hides the legend.
            if (groups == null)
                return;

            // groups is enumerated here, again by Any and again by the legend, so a lazy sequence
            // is evaluated once for each.
            this.historyAreas = await PolygonList<AreaPolygonContext>.SyncAsync(this.historyAreas, map.JsRuntime, groups.SelectMany(v => v.Areas).Select(v =>
            {
                // As with forecast areas, the parsed geometry is stored on the caller's area
                // objects.
                v.Geometry = Geometry.Deserialize<WktSerializer>(v.AreaWkt);
                // The style is chosen per area from its GroupId, so every area of one group shares
                // its colour, opacity and stroke.
                v.Style = GetShapeStyle<AreaPolygonContext>((int)Core.Measures.Distance, v.GroupId);
                return v;
            }).Where(v => v.Geometry.GeometryType == GeometryType.Polygon || v.Geometry.GeometryType == GeometryType.MultiPolygon).ToArray().ToDictionary(e => e.Id, e =>
            new Tuple<PolygonOptions, AreaPolygonContext>(new PolygonOptions()
            {
                Clickable = true,
                Cursor = "pointer",
                Draggable = false,
                Editable = false,
                FillColor = e.Style.Color,
                FillOpacity = e.Style.Opacity,
                Geodesic = false,
                Map = map.InteropObject,
                Paths = PreparePaths(e.Geometry),
                StrokeColor = e.Style.Color,
                StrokeOpacity = e.Style.StrokeOpacity,
                StrokeWeight = e.Style.Width,
                Visible = true,
                ZIndex = GetShapeZIndex<AreaPolygonContext>()
            }, new AreaPolygonContext(e.Id) { Measure = Core.Measures.Distance })), new Dictionary<string, Action<MouseEvent, string, PolygonListable<AreaPolygonContext>>>()
                {
                    {
                        "click", async (e, key, shape) =>
                        {
                            await this.OnInfoBoxOpened(e, shape);
                        }
                    },
                    {
                        "mouseover", async (e, key, shape) =>
                        {
                            await this.OnInfoTipOpened(e, shape);
                        }
                    },
                    {
                        "mouseout", async (e, key, shape) =>
                        {
                            await this.OnInfoTipClosed();
                        }
                    }
                });

            // The legend is built from the groups as passed in, including areas the geometry
            // filter dropped; with no groups it is hidden.
            if (!groups.Any())
                await ToggleViewLegend(false);
            // This runs even after an empty input has hidden the legend, so PrepareAreasLegend
            // also receives the empty sequence.
            await PrepareAreasLegend(groups);
        }
    }
}
