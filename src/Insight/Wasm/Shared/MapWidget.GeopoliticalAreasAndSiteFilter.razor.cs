/*
 * Draws the map's geopolitical area polygons with a matching legend, and filters the site pins by
 * tags, tier, categories and search area. Areas from every group are parsed from WKT, styled per
 * group, kept only when they are polygons, and synced by area id into geopolitAreas with click and
 * hover handlers; the legend then takes its colors from the first area of each group. Site
 * filtering runs FilterSitePinCategory on each marker, which stores its verdict on the marker
 * context. The later steps (visibility, FilteredSites, the message and the bounds) all read that
 * stored verdict, so it must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using global::Wkx;

using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DraveRa.Core;
using DraveRa.Core.Models.Insight.Map;
using DraveRa.Core.Views.Map;
using DraveRa.Core.Views.Map.Google;
using DraveRa.Core.Views.Map.Google.Coordinates;
using DraveRa.Core.Views.Map.Google.Drawing;

namespace DraveRa.Insight.Wasm.Shared
{
    public partial class MapWidget : ComponentBase, IDisposable
    {
        /// <summary>
        /// Listeners and options are built first, then one SyncAsync call applies them, and the
        /// legend is redrawn from the same groups afterwards.
        /// </summary>
        private async Task PrepareGeopoliticalAreas(IEnumerable<AreaGroup> groups)
        {
            // With no groups, the areas drawn before are removed; the legend, which may be showing
            // the historical areas, is left as it is.
            if (groups == null)
                return;

            // Handlers for the polygon events; of the arguments PolygonList passes, only the event
            // and shape are forwarded, and mouseout uses neither.
            var listeners = new Dictionary<string, Action<MouseEvent, string, PolygonListable<AreaPolygonContext>>>()
            {
                { "click", async (e, key, shape) => await OnInfoBoxOpened(e, shape) },
                { "mouseover", async (e, key, shape) => await OnInfoTipOpened(e, shape) },
                { "mouseout", async (e, key, shape) => await OnInfoTipClosed() },
            };
            // Flattens the areas of all groups and changes each one in place, setting Geometry and
            // Style before the type filter, so non-polygon areas are styled too. ToDictionary keys
            // by area Id, so two areas with the same Id throw.
            var options = groups.SelectMany(v => v.Areas).Select(v =>
            {
                v.Geometry = Geometry.Deserialize<WktSerializer>(v.AreaWkt);
                v.Style = GetShapeStyle<AreaPolygonContext>((int)Measures.BOUNDARY, v.GroupId);
                return v;
            }).Where(v => (v.Geometry.GeometryType == GeometryType.Polygon || v.Geometry.GeometryType == GeometryType.MultiPolygon)).ToArray().ToDictionary(e => e.Id, e => new Tuple<PolygonOptions, AreaPolygonContext>(new PolygonOptions()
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
            }, new AreaPolygonContext(e.Id) { Measure = Measures.BOUNDARY }));

            // The previous geopolitAreas goes in with the new options, and the returned list is
            // stored back, so it is what the next call syncs against.
            geopolitAreas = await PolygonList<AreaPolygonContext>.SyncAsync(geopolitAreas, map.JsRuntime, options, listeners);
            await PrepareAreasLegend(groups);
        }

        /// <summary>
        /// Builds one legend cell per group that has areas, reading fill and border from that
        /// group's first area's Style, which PrepareGeopoliticalAreas sets. The title always comes
        /// from the first group, even when that group has no areas and so no cell.
        /// </summary>
        private async Task PrepareAreasLegend(IEnumerable<AreaGroup> groups)
        {
            if (groups == null || !groups.Any())
                return;

            List<MapLegendCell> cells = new();

            foreach (var group in groups)
            {
                if (group.Areas.Any())
                {
                    cells.Add(new MapLegendCell()
                    {
                        Label = group.Label,
                        BackgroundColor = group.Areas.First().Style.FillColorRGBA,
                        BorderColor = group.Areas.First().Style.StrokeColorRGBA
                    });
                }
            }

            // mapLegend is the target handed to the JS helper; the legend is made visible only
            // after it is filled.
            await map.JsRuntime.InvokeVoidAsync("WasmUiHelper.prepareMapLegend", mapLegend, new MapLegend()
            {
                Title = groups.First().Title,
                Cells = cells
            });

            await ToggleViewLegend(true);
        }

        private async Task FilterSitePinsByCategories()
        {
            if (siteLayer is null) return;

            FilteredSites.Clear();

            List<string> sites = new();
            // Any active filter switches passing pins to the filtered icon; with none, passing
            // pins keep the default icon.
            bool hasFiltered = HasSearchTags(searchTags) ||
                   HasSiteTier(siteTier) ||
                   CategoriesHasSelection(filterCategory1) ||
                   CategoriesHasSelection(filterCategory2) ||
                   CategoriesHasSelection(filterCategory3);

            // Select is used only for its side effects, and ToList forces it to run over every
            // marker; without it no icon or verdict would be set.
            siteLayer.Markers.Select(e =>
            {
                if (FilterSitePinCategory(e.Value.Context, searchTags, siteTier, filterCategory1, filterCategory2, filterCategory3))
                {
                    e.Value.Context.Icon(hasFiltered ? siteFilteredPinAsset : siteDefaultPinAsset);
                    sites.Add(e.Value.Context.Id);
                    return e;
                }

                e.Value.Context.Icon(siteInactivePinAsset);
                return e;
            }).ToList();

            // Visibility comes from IsFilteredByCategory, which FilterSitePinCategory sets above.
            await siteLayer.SetVisibles(siteLayer.Markers.Select(v => new KeyValuePair<Guid, object>(v.Value.Guid, v.Value.Context.IsFilteredByCategory)).ToDictionary(v => v.Key, v => v.Value));
            // The clusterer is optional; with none, a completed task keeps the await valid.
            await (siteClusterer?.Repaint() ?? Task.CompletedTask);

            // Distinct drops repeated ids when several markers share a site.
            FilteredSites.AddRange(siteLayer.Markers.Where(v => v.Value.Context.IsFilteredByCategory).Select(v => v.Value.Context.Id).Distinct());

            // Filter site proximity pairs
            var count = await FilterProximityPairs(ShowingProximity);

            // Pin search message
            var msg = MarkupSearch("site", FoundSites > 0 ? FoundSites : siteLayer.Markers.Count, FilteredSites.Count);
            // The total is FoundSites when positive, else the marker count. Example: site message
            // "A" and 3 pairs give "A and " plus the relationship markup; a blank site message
            // gives only the relationship markup, and 0 pairs give only the site message.
            await ShowMapMessage(msg + (count > 0 ? (string.IsNullOrWhiteSpace(msg) ? string.Empty : " and ") + MarkupSearch("relationship", count) : string.Empty));

            // Adjust map boundaries
            var positions = siteLayer.Markers.Where(v => v.Value.Context.IsFilteredByCategory).Select(v => v.Value.Context.Position).ToList();

            // The search shape's path is added so the view frames the search area along with the
            // passing pins.
            if (searchShape is not null)
                positions.AddRange(await searchShape.GetPath());

            await ViewBounds(positions);
        }

        /// <summary>
        /// Asset names given to the marker Icon call for passing pins with and without active
        /// filters, and for failing pins.
        /// </summary>
        private const string siteDefaultPinAsset = "default";
        private const string siteFilteredPinAsset = "filtered";
        private const string siteInactivePinAsset = "inactive";

        private static bool HasSearchTags(string tags) => !string.IsNullOrWhiteSpace(tags);

        /// <summary>
        /// False and true both count as a tier filter; only null means none.
        /// </summary>
        private static bool HasSiteTier(bool? tier) => tier.HasValue;

        /// <summary>
        /// A null array gives a null length, which compares false, so null and empty arrays both
        /// mean no selection.
        /// </summary>
        private static bool CategoriesHasSelection(int[] values) => values?.Length > 0;

        /// <summary>
        /// Whether the site passes the tag, tier and category filters and, while search pins are
        /// set, lies in the search area; the result is kept as its IsFilteredByCategory. A site's
        /// tier and categories are its per-site filter rows: Category "Tier" with Value 1 for a
        /// subtier and 0 for a direct one, and the titles of Metric.Measures, in order.
        /// </summary>
        private bool FilterSitePinCategory(SiteMarkerContext site, string tags, bool? tier, params int[][] categories)
        {
            // This site's filter rows, read by both the tier and category checks.
            var rows = filterSites.Where(v => v.SiteId == site.Id).ToList();
            // Category array i is matched against titles[i], so the order of Metric.Measures
            // decides which array filters which category.
            var titles = Metric.Measures.Select(v => v.Title).ToList();
            // The conditions are joined with AND, and each passes when its filter is off. Tags are
            // split on space, comma and semicolon, and ApplyTags runs over all filterSites again
            // for each site. Category arrays beyond the number of titles pass: with two titles, a
            // third array is ignored. A selection of [2,5] passes a site that has a row with that
            // category's title and Value 2 or 5.
            site.IsFilteredByCategory = ((searchLayer?.Markers.Count ?? 0) == 0 || site.IsFilteredById)
                && (!HasSearchTags(tags) || ApplyTags(tags.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries), filterSites).Contains(site.Id))
                && (!HasSiteTier(tier) || rows.Any(v => v.Category == "Tier" && v.Value == (tier == true ? 1 : 0)))
                && categories.Select((selected, i) => !CategoriesHasSelection(selected) || i >= titles.Count ||
                    rows.Any(v => v.Category == titles[i] && selected.Contains(v.Value))).All(v => v);
            return site.IsFilteredByCategory;
        }
    }
}
