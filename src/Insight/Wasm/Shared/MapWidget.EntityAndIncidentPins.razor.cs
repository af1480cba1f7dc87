/*
 * Turns lists of map points into clickable markers on the map, kept in three layers: entities,
 * live incidents and historical incidents. Each method builds marker options per point and passes
 * them, with the current layer, to MarkerList.SyncAsync, then stores the returned list back in the
 * same field for the next call. The same three mouse events are wired for every marker, so click,
 * hover and leave behave the same across layers. Only the incident layer is also fed into a marker
 * clusterer, which is created on the first call and reused after that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Models.Insight.Map;
using DraveRa.Core.Views.Map;
using DraveRa.Core.Views.Map.Google;
using DraveRa.Core.Views.Map.Google.Coordinates;
using DraveRa.Core.Views.Map.Google.Drawing;
using DraveRa.Core.Views.Map.Google.MarkerClusterer;
using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Notifications;

namespace DraveRa.Insight.Wasm.Shared {
    public partial class MapWidget : ComponentBase, IDisposable {
        #region Prepare Methods
        // - Entities
        async Task PrepareEntityPins(IEnumerable<MapPoint> shapes) {
            // A null list returns before the layer field is touched, so the markers already on the
            // map stay as they are; an empty list still goes to SyncAsync.
            if (shapes == null) { return; }
            // The points are keyed by Id, so a repeated Id makes ToDictionary throw before
            // SyncAsync runs. The old layer is passed in and the result replaces it, which is why
            // the field must keep the last returned list between calls.
            this.entityLayer = await MarkerList<EntityMarkerContext>.SyncAsync(this.entityLayer, this.map.JsRuntime, shapes.ToDictionary(e => e.Id, e => {
                MarkerOptions mo = new() {
                    AnchorPoint = new() { X = 0, Y = -20 },
                    Clickable = true,
                    Cursor = "pointer",
                    Draggable = false,
                    Icon = MarkupIcon(ShapeType.Entity.ToString(), e.Category),
                    Map = this.map.InteropObject,
                    Optimized = true,
                    Position = new(e.Latitude, e.Longitude),
                    Visible = true,
                    ZIndex = GetShapeZIndex<EntityMarkerContext>()
                };
                // The context carries the point's Id and position, and the event handlers receive
                // it through the shape argument to know which item was hovered or clicked.
                return new Tuple<MarkerOptions, EntityMarkerContext>(mo, new(e.Id, new(e.Latitude, e.Longitude)));
            }), new Dictionary<string, Action<MouseEvent, string, MarkerListable<EntityMarkerContext>>> {
                ["click"] = async (e, key, shape) => await this.OnInfoBoxOpened(e, shape),
                ["mouseover"] = async (e, key, shape) => await this.OnInfoTipOpened(e, shape),
                ["mouseout"] = async (e, key, shape) => await this.OnInfoTipClosed()
            });
        }
        // - Events
        async Task PrepareIncidentPins(IEnumerable<MapPoint> shapes) {
            if (shapes == null) { return; }
            // Same marker setup as the entity layer, but with the incident icon, the event context
            // type and a separate layer field.
            this.eventLayer = await MarkerList<EventMarkerContext>.SyncAsync(this.eventLayer, this.map.JsRuntime, shapes.ToDictionary(e => e.Id, e => {
                MarkerOptions mo = new() {
                    AnchorPoint = new() { X = 0, Y = -20 },
                    Clickable = true,
                    Cursor = "pointer",
                    Draggable = false,
                    Icon = MarkupIcon(ShapeType.Incident.ToString(), e.Category),
                    Map = this.map.InteropObject,
                    Optimized = true,
                    Position = new(e.Latitude, e.Longitude),
                    Visible = true,
                    ZIndex = GetShapeZIndex<EventMarkerContext>()
                };
                return new Tuple<MarkerOptions, EventMarkerContext>(mo, new(e.Id, new(e.Latitude, e.Longitude)));
            }), new Dictionary<string, Action<MouseEvent, string, MarkerListable<EventMarkerContext>>> {
                ["click"] = async (e, key, shape) => await this.OnInfoBoxOpened(e, shape),
                ["mouseover"] = async (e, key, shape) => await this.OnInfoTipOpened(e, shape),
                ["mouseout"] = async (e, key, shape) => await this.OnInfoTipClosed()
            });
            // Multiple
            if (this.eventClusterer == null) {
                // Runs only while the field is null, so the three cluster listeners are attached
                // once; registering them on every call would stack duplicate handlers.
                this.eventClusterer = await MarkerClusterer.CreateAsync(this.map, new() {
                    AverageCenter = true,
                    ClusterClass = "map-cluster-event",
                    ImageExtension = "svg",
                    ImagePath = MarkupCluster("incident"),
                    ImageSizes = new[] { 28, 30, 32, 34, 36 },
                    MinimumClusterSize = 3,
                    ZoomOnClick = false
                }, null);
                await this.eventClusterer.AddClusterListener("click", async (e) => await this.OnClusterInfoBoxOpened(e));
                await this.eventClusterer.AddClusterListener("mouseover", async (e) => await this.OnClusterInfoTipOpened(e, ShapeType.Incident));
                await this.eventClusterer.AddClusterListener("mouseout", async (e) => await this.OnInfoTipClosed());
            } else {
                // On later calls the old markers are removed first, so the clusterer holds only
                // the current incident set and not the previous one as well.
                await this.eventClusterer.ClearMarkers();
            }
            // SyncAsync may leave the layer null, and then the clusterer stays empty.
            if (this.eventLayer != null) {
                await this.eventClusterer.AddMarkersFromList(this.eventLayer.Markers, false);
            }
        }
        // - Historical
        async Task PrepareHistoricalPins(IEnumerable<MapPoint> shapes) {
            // Historical pins use the incident icon and context type but their own layer, and they
            // are never added to the clusterer.
            if (shapes == null) { return; }
            this.historyLayer = await MarkerList<EventMarkerContext>.SyncAsync(this.historyLayer, this.map.JsRuntime, shapes.ToDictionary(e => e.Id, e => {
                MarkerOptions mo = new() {
                    AnchorPoint = new() { X = 0, Y = -20 },
                    Clickable = true,
                    Cursor = "pointer",
                    Draggable = false,
                    Icon = MarkupIcon(ShapeType.Incident.ToString(), e.Category),
                    Map = this.map.InteropObject,
                    Optimized = true,
                    Position = new(e.Latitude, e.Longitude),
                    Visible = true,
                    ZIndex = GetShapeZIndex<EventMarkerContext>()
                };
                // IsHistorical marks the context so the shared info box and tip handlers can tell
                // a past incident from a live one.
                return new Tuple<MarkerOptions, EventMarkerContext>(mo, new(e.Id, new(e.Latitude, e.Longitude)) { IsHistorical = true });
            }), new Dictionary<string, Action<MouseEvent, string, MarkerListable<EventMarkerContext>>> {
                ["click"] = async (e, key, shape) => await this.OnInfoBoxOpened(e, shape),
                ["mouseover"] = async (e, key, shape) => await this.OnInfoTipOpened(e, shape),
                ["mouseout"] = async (e, key, shape) => await this.OnInfoTipClosed()
            });
        }
        #endregion
    }
}
