/*
 * Manages the map widget's site pins. PrepareSitePins builds or syncs a marker list from map
 * points, wires click and hover handlers to each pin, and passes the markers to a clusterer that
 * is created once, then loads the site filters. FilterSitePinsByPoints limits the visible pins to
 * the ids in a point set and records the matches in FilteredSites and FoundSites. It then updates
 * the proximity lines, the site menu and the category filtering. Both filter methods return early
 * when their layer has not been prepared.
 */
using Microsoft.AspNetCore.Components;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Models.Insight.Map;
using DraveRa.Core.Services.Insight;
using DraveRa.Core.Views.Map;
using DraveRa.Core.Views.Map.Google;
using DraveRa.Core.Views.Map.Google.Coordinates;
using DraveRa.Core.Views.Map.Google.Drawing;
using DraveRa.Core.Views.Map.Google.MarkerClusterer;
using Point = DraveRa.Core.Views.Map.Google.Coordinates.Point;

namespace DraveRa.Insight.Wasm.Shared;

public partial class MapWidget : ComponentBase, IDisposable
{
    /// <summary>
    /// A null argument means reset: every pin is shown again, view filters are reset, proximity
    /// lines are hidden, and the method returns before the menu and category steps.
    /// </summary>
    private async Task FilterSitePinsByPoints(IEnumerable<MapPoint>? shapes)
    {
        if (siteLayer == null) return;

        FilteredSites.Clear();

        var doReset = shapes == null;

        // Select with ToList only runs the lambda over every marker. It clears each id flag and
        // marks each pin as passing the category filter before any new matching.
        siteLayer.Markers.Select(m =>
            {
                m.Value.Context.IsFilteredById = false;
                m.Value.Context.IsFilteredByCategory = true;
                return m;
            })
            .ToList();

        if (doReset)
        {
            ResetViewFilters();
            await siteLayer.SetVisible(true);
        }
        else if (shapes?.Any() == true)
        {
            // A marker matches when any valid shape has the same id, compared case-sensitively, so
            // "A" does not match "a". A non-null but empty set skips this branch, so the flags
            // stay cleared but marker visibility is left as it was.
            siteLayer.Markers.Select(m =>
                {
                    m.Value.Context.IsFilteredById = shapes.Any(s => s.IsValid && s.Id.Equals(
                        m.Value.Context.Id, StringComparison.Ordinal));
                    return m;
                })
                .ToList();

            // Visibility is sent as one map from each marker's Guid to its match flag, so
            // unmatched pins are hidden in the same call.
            await siteLayer.SetVisibles(siteLayer.Markers.ToDictionary(v => v.Value.Guid, v =>
                (object?)v.Value.Context.IsFilteredById));

            // Distinct makes FoundSites count unique site ids even when several markers share one.
            FilteredSites.AddRange(siteLayer.Markers.Where(v => v.Value.Context.IsFilteredById)
                .Select(v => v.Value.Context.Id)
                .Distinct());
        }

        FoundSites = FilteredSites.Count;

        // Proximity lines stay visible only outside a reset and while ShowingProximity is set.
        // This step must come after FilteredSites is rebuilt because it filters by that list.
        await FilterProximityPairs(!doReset && ShowingProximity);

        if (doReset) return;

        // The site menu is toggled on when at least one site matched and off otherwise.
        await ToggleSiteMenu(FoundSites > 0);

        await FilterSitePinsByCategories();
    }

    /// <summary>
    /// A null set leaves the existing layer and clusterer unchanged.
    /// </summary>
    private async Task PrepareSitePins(IEnumerable<MapPoint>? shapes)
    {
        if (shapes == null) return;

        // Points are keyed by Id, so ToDictionary throws if two points share an id. The current
        // siteLayer is passed in, and the result replaces it.
        siteLayer = await MarkerList<SiteMarkerContext>.SyncAsync(siteLayer, map.JsRuntime,
            shapes.ToDictionary(e => e.Id,
                e =>
                {
                    // The z-index drops by rank. With a base of 100, a rank 3 pin gets 97 and
                    // draws below a rank 1 pin at 99.
                    var options = new MarkerOptions
                    {
                        AnchorPoint = new Point
                        {
                            X = 0,
                            Y = -20
                        },
                        Clickable = true,
                        Cursor = "pointer",
                        Draggable = false,
                        Icon = MarkupIcon(ShapeType.Site.ToString(), e.Category),
                        Map = map.InteropObject,
                        Optimized = true,
                        Position = new LatLngLiteral(e.Latitude, e.Longitude),
                        Visible = true,
                        ZIndex = GetShapeZIndex<SiteMarkerContext>() - (int)e.Rank
                    };

                    return new Tuple<MarkerOptions, SiteMarkerContext>(options,
                        new SiteMarkerContext(e.Id, new LatLngLiteral(e.Latitude, e.Longitude))
                        {
                            Label = MarkupLabel(e.Category, e.Attributes)
                        });
                }),
            new Dictionary<string, Action<MouseEvent, string, MarkerListable<SiteMarkerContext>>>
            {
                {
                    "click", async (e, _, shape) =>
                    {
                        // A click opens the full info box, mouseover opens a tip, and mouseout
                        // closes that tip.
                        await OnInfoBoxOpened(e, shape);
                    }
                },
                {
                    "mouseover", async (e, _, shape) =>
                    {
                        await OnInfoTipOpened(e, shape);
                    }
                },
                {
                    "mouseout", async (_, _, _) =>
                    {
                        await OnInfoTipClosed();
                    }
                }
            });

        // The clusterer is created on the first call only. Later calls empty it before the new
        // markers are added.
        if (siteClusterer == null)
        {
            // IgnoreHidden leaves pins hidden by the filters out of the clusters.
            // MinimumClusterSize 1 lets a lone pin form a cluster. MaxZoom 6 limits clustering to
            // zoom level 6 and below. The five styles grow from 28 to 36 pixels and use the SVG
            // files numbered 1 to 5. ZoomOnClick is off, so a click opens the cluster info box
            // instead.
            siteClusterer = await MarkerClusterer.CreateAsync(map, new MarkerClustererOptions
            {
                AverageCenter = true,
                ClusterClass = "map-cluster-site",
                IgnoreHidden = true,
                MaxZoom = 6,
                MinimumClusterSize = 1,
                Styles = new[]
                {
                    ClusterIconStyle.DefaultStyle(new ClusterIconStyle
                    {
                        AnchorText = new[]
                        {
                            2,
                            0
                        },
                        AnchorIcon = new int[2],
                        Height = 28,
                        Width = 28,
                        Url = MarkupCluster(nameof(ShapeType.Site).ToLower()) + "1.svg"
                    }),
                    ClusterIconStyle.DefaultStyle(new ClusterIconStyle
                    {
                        AnchorText = new[]
                        {
                            2,
                            0
                        },
                        AnchorIcon = new int[2],
                        Height = 30,
                        Width = 30,
                        Url = MarkupCluster(nameof(ShapeType.Site).ToLower()) + "2.svg"
                    }),
                    ClusterIconStyle.DefaultStyle(new ClusterIconStyle
                    {
                        AnchorText = new[]
                        {
                            3,
                            0
                        },
                        AnchorIcon = new int[2],
                        Height = 32,
                        Width = 32,
                        Url = MarkupCluster(nameof(ShapeType.Site).ToLower()) + "3.svg"
                    }),
                    ClusterIconStyle.DefaultStyle(new ClusterIconStyle
                    {
                        AnchorText = new[]
                        {
                            4,
                            0
                        },
                        AnchorIcon = new int[2],
                        Height = 34,
                        Width = 34,
                        Url = MarkupCluster(nameof(ShapeType.Site).ToLower()) + "4.svg"
                    }),
                    ClusterIconStyle.DefaultStyle(new ClusterIconStyle
                    {
                        AnchorText = new[]
                        {
                            4,
                            0
                        },
                        AnchorIcon = new int[2],
                        Height = 36,
                        Width = 35,
                        Url = MarkupCluster(nameof(ShapeType.Site).ToLower()) + "5.svg"
                    })
                },
                ZoomOnClick = false
            }, null);

            // Listeners are attached only when the clusterer is created, so repeated calls do not
            // add them again.
            await siteClusterer.AddClusterListener("click", async e =>
            {
                await OnClusterInfoBoxOpened(e);
            });

            await siteClusterer.AddClusterListener("mouseover", async e =>
            {
                await OnClusterInfoTipOpened(e, ShapeType.Site);
            });

            await siteClusterer.AddClusterListener("mouseout", async _ => { await OnInfoTipClosed(); });
        }
        else
        {
            await siteClusterer.ClearMarkers();
        }

        // Markers and site filters are loaded only when the sync returned a layer.
        if (siteLayer != null)
        {
            await siteClusterer.AddMarkersFromList(siteLayer.Markers, false);

            filterSites = DataService.Mapper.Map<IEnumerable<SiteFilter>?>(await DataService.GetSiteFilters(true));
        }
    }

    /// <summary>
    /// Returns how many polylines were made visible, counted while the visibility map is built. It
    /// returns 0 when there is no proximity layer.
    /// </summary>
    private async Task<int> FilterProximityPairs(bool isSet)
    {
        if (proximityLayer == null) return 0;

        var filtered = 0;

        await proximityLayer.SetVisibles(proximityLayer.Polylines.ToDictionary(v => v.Value.Guid, v =>
        {
            // With isSet true and FilteredSites holding A, a line from A is shown and a line from
            // B is hidden. An empty FilteredSites shows every line, and isSet false hides all of
            // them.
            var isVisible = isSet && (FilteredSites.Count == 0 || FilteredSites.Any(s =>
                s.Equals(v.Value.Context.FromId, StringComparison.Ordinal)));
            if (isVisible) filtered++;

            return (object?)isVisible;
        }));

        return filtered;
    }
}
