/*
 * Places search pins on the map and draws a search outline from them. PrepareSearchPin adds pins
 * to the shared searchLayer, which always takes a center pin and a matching edge pin on the first
 * call. Once two or more markers exist, it hands off to PrepareSearchShape. That method draws a
 * circle when there are exactly two markers, or a closed outline through every marker otherwise,
 * and keeps one searchShape polyline across calls. RestrictSearchShape pulls a candidate point
 * back within SEARCH_MAX_RADIUS_IN_M of the shape's reference point, and PrepareInfoBox rewrites
 * the info box only when it sits at the given location.
 */
using DraveRa.Core.Models.Insight.Map;
using DraveRa.Core.Utility;
using DraveRa.Core.Views.Map.Google;
using DraveRa.Core.Views.Map.Google.Coordinates;
using DraveRa.Core.Views.Map.Google.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DraveRa.Insight.Wasm.Shared
{
    public partial class MapWidget
    {
        private async Task PrepareSearchPin(LatLngLiteral location, double distance, bool doReset)
        {
            // AddingSearchPin stays true for the whole method and is cleared only after pins,
            // events and shape are done.
            AddingSearchPin = true;

            if (doReset)
            {
                await ResetLayer(searchLayer);
            }

            // The count is taken before anything is added and decides which pins to create. With 0
            // it adds a center pin and an edge pin, with 1 an edge pin only, and with 2 or more
            // one more pin that becomes another outline vertex.
            int resultCount = searchLayer?.Markers?.Count ?? 0;
            string newKey = Guid.NewGuid().ToString();
            string edgeKey = string.Empty;

            Dictionary<string, Tuple<MarkerOptions, SearchMarkerContext>> newMarkers = new();
            //Result location pin
            if (resultCount != 1)
            {
                // The context index is the marker count before adding, and the label shows the
                // pin's coordinates.
                newMarkers.Add(newKey, new Tuple<MarkerOptions, SearchMarkerContext>(new MarkerOptions
                {
                    AnchorPoint = new Core.Views.Map.Google.Coordinates.Point { X = 0, Y = -20 },
                    Clickable = true,
                    Cursor = "pointer",
                    Draggable = true,
                    Icon = MarkupIcon("map", "pin"),
                    Map = map.InteropObject,
                    Optimized = true,
                    Position = location,
                    Visible = true,
                    ZIndex = GetShapeZIndex<SearchMarkerContext>(),
                }, new SearchMarkerContext(resultCount, location, true) { Label = MarkupLocation(infoBox.Guid, location) }));
            }

            //Result edge pin
            if (resultCount == 0 && newMarkers.Count == 1 || resultCount == 1)
            {
                // The condition above is read as (resultCount == 0 && newMarkers.Count == 1) ||
                // resultCount == 1, because && binds before ||. Heading 0 places the edge pin due
                // north of location at the given distance.
                edgeKey = Guid.NewGuid().ToString();
                (double lat, double lng) = Spherical.ComputeOffset((location.Lat, location.Lng), distance, 0, COORD_PRECISION);

                newMarkers.Add(edgeKey, new Tuple<MarkerOptions, SearchMarkerContext>(new MarkerOptions
                {
                    AnchorPoint = new Core.Views.Map.Google.Coordinates.Point { X = 0, Y = -20 },
                    Clickable = true,
                    Cursor = "pointer",
                    Draggable = true,
                    Icon = MarkupIcon("map", "pin"),
                    Map = map.InteropObject,
                    Optimized = true,
                    Position = new LatLngLiteral(lat, lng),
                    Visible = true,
                    ZIndex = GetShapeZIndex<SearchMarkerContext>(),
                }, new SearchMarkerContext(1, new LatLngLiteral(lat, lng), true) { Label = MarkupDistance(infoBox.Guid, distance) }));
            }

            if (searchLayer == null)
            {
                // The first call builds the layer from the new pins, and later calls append to it.
                searchLayer = await MarkerList<SearchMarkerContext>.CreateAsync(map.JsRuntime, newMarkers);
            }
            else
            {
                await searchLayer.AddMultipleAsync(newMarkers);
            }

            if (searchLayer?.Markers != null)
            {
                // With exactly one pin already there, only an edge pin was added.
                if (searchLayer.Markers.ContainsKey(newKey))
                {
                    await animateMarkerDrop(searchLayer.Markers[newKey]);
                    await SetupMarkerEvents(searchLayer.Markers[newKey]);
                }

                // edgeKey is still empty unless an edge pin was created above, so this skips the
                // lookup when no edge pin exists.
                if (!string.IsNullOrWhiteSpace(edgeKey))
                {
                    await animateMarkerDrop(searchLayer.Markers[edgeKey]);
                    await SetupMarkerEvents(searchLayer.Markers[edgeKey]);
                }

                // With one marker the map is framed on the location, and otherwise the outline is
                // rebuilt from all markers.
                if (searchLayer.Markers.Count == 1)
                {
                    await ViewBounds(new[] { location });
                }
                else
                {
                    await PrepareSearchShape();
                }
            }

            AddingSearchPin = false;
        }

        /// <summary>
        /// Drops the pin onto the map with the marker's drop animation.
        /// </summary>
        private static Task animateMarkerDrop(MarkerListable<SearchMarkerContext> marker) => marker.SetAnimation(Animation.Drop);

        /// <summary>
        /// When isCenterChanged is true, the caller supplies distance, and the edge pin is moved to
        /// fit it instead of the radius being measured from the edge pin.
        /// </summary>
        private async Task PrepareSearchShape(bool isCenterChanged = false, double distance = 0.0)
        {
            Dictionary<string, MarkerListable<SearchMarkerContext>> markers = searchLayer?.Markers ?? new();
            int resultCount = markers.Count;

            // An outline needs at least two markers, so a lone pin draws nothing.
            if (resultCount < 2)
            {
                return;
            }

            //Mark Path
            List<LatLngLiteral> locations = new();

            // First throws if no marker has IsFirst set, or, on the edge lookup below, if every
            // marker has it set.
            KeyValuePair<string, MarkerListable<SearchMarkerContext>> location = markers.First(v => v.Value.Context.IsFirst);
            LatLngLiteral loc = location.Value.Context.Position;

            KeyValuePair<string, MarkerListable<SearchMarkerContext>> edge = markers.First(v => !v.Value.Context.IsFirst);

            if (resultCount == 2 && !isCenterChanged)
            {
                LatLngLiteral edgeLoc = edge.Value.Context.Position;
                // The radius is the measured distance in meters between the center pin and the
                // edge pin.
                distance = Spherical.ComputeDistanceBetween((loc.Lat, loc.Lng), (edgeLoc.Lat, edgeLoc.Lng), unit: Spherical.DistanceUnit.Meter);
            }

            if (resultCount == 2)
            {
                // Headings 0, 8, …, 352 give 45 points around the center, which approximates a
                // circle.
                for (int i = 0; i < 360; i += 8)
                {
                    (double lat, double lng) = Spherical.ComputeOffset(new(loc.Lat, loc.Lng), distance, i, COORD_PRECISION);
                    locations.Add(new LatLngLiteral(lat, lng));
                }
            }
            else
            {
                foreach (KeyValuePair<string, MarkerListable<SearchMarkerContext>> marker in markers)
                {
                    // With three or more markers, vertices follow the dictionary's enumeration
                    // order.
                    locations.Add(marker.Value.Context.Position);
                }
            }

            if (!locations.Any())
            {
                return;
            }

            //Close the shape
            locations.Add(locations[0]);

            //Adjust edge pin
            if (resultCount == 2 & isCenterChanged)
            {
                // locations[0] is the point at heading 0, so the moved edge pin stays due north of
                // the center, as when it was first placed.
                edge.Value.Context.Position = new LatLngLiteral(locations[0].Lat, locations[0].Lng);
                edge.Value.Context.Label = MarkupDistance(infoBox.Guid, distance);
                await edge.Value.SetPosition(locations[0]);
            }

            //Polyline
            if (searchShape == null)
            {
                // The arguments 0 and 1 are passed as they stand to GetShapeStyle.
                var shapeStyle = GetShapeStyle<SearchShapeContext>(0, 1);

                searchShape = await PolylineListable<SearchShapeContext>.CreateAsync(map.JsRuntime, new PolylineOptions
                {
                    Clickable = true,
                    Cursor = "pointer",
                    Draggable = false,
                    Editable = false,
                    Geodesic = false,
                    Map = map.InteropObject,
                    Path = locations.ToArray(),
                    StrokeColor = shapeStyle.Color,
                    StrokeOpacity = shapeStyle.Opacity,
                    StrokeWeight = shapeStyle.Width,
                    Visible = true,
                    ZIndex = GetShapeZIndex<SearchShapeContext>()
                });

                // A click on the outline opens the info box for this shape.
                await searchShape.AddListener<MouseEvent>("click", async e => await OnInfoBoxOpened(e, searchShape));
            }
            else
            {
                // On reuse, the shape is reattached to the map before its path is replaced.
                await searchShape.SetMap(map.InteropObject);
                await searchShape.SetPath(locations.ToArray());
            }

            // The context is replaced on every call. The label is empty when distance is 0, which
            // is the case for a multi-marker outline called with the default arguments.
            searchShape.Context = new SearchShapeContext() { Distance = distance, Label = distance > 0 ? MarkupDistance(infoBox.Guid, distance) : string.Empty };
        }

        private LatLngLiteral RestrictSearchShape(LatLngLiteral location)
        {
            Dictionary<string, MarkerListable<SearchMarkerContext>> markers = searchLayer?.Markers ?? new();
            int resultCount = markers.Count;

            // With fewer than two markers there is no shape to restrict against, so the point
            // passes through unchanged.
            if (searchLayer == null || resultCount < 2)
            {
                return location;
            }

            // Despite its name, this looks up the marker flagged IsFirst, which is the center pin
            // in the two-marker case.
            KeyValuePair<string, MarkerListable<SearchMarkerContext>> edge = markers.First(v => v.Value.Context.IsFirst);
            LatLngLiteral edgeLoc = edge.Value.Context.Position;

            (double shapeLat, double shapeLng) = resultCount == 2
                                                    ? new(edgeLoc.Lat, edgeLoc.Lng)
                                                    : Spherical.ComputeCentroid(searchLayer.Markers.Select(v => (v.Value.Context.Position.Lat, v.Value.Context.Position.Lng)));

            // The distance is measured in meters from the reference point, which is that pin for a
            // circle or the centroid of all markers otherwise.
            double dist = Spherical.ComputeDistanceBetween((shapeLat, shapeLng), (location.Lat, location.Lng), unit: Spherical.DistanceUnit.Meter);

            // Points too far away are clamped to one of four diagonal headings, picked by quadrant
            // rather than by exact bearing. For example, a point north-east of the reference gets
            // 45, and one west and south gets 225. Equal latitude counts as south, and equal
            // longitude counts as west.
            if (dist > SEARCH_MAX_RADIUS_IN_M)
            {
                (double lat, double lng) = Spherical.ComputeOffset((shapeLat, shapeLng), SEARCH_MAX_RADIUS_IN_M, shapeLng < location.Lng ? shapeLat < location.Lat ? 45 : 135 : shapeLat < location.Lat ? 315 : 225);
                return new LatLngLiteral(lat, lng);
            }

            return location;
        }

        private async Task PrepareInfoBox(LatLngLiteral location, string content)
        {
            // A null position or a different position leaves the content untouched, so only a box
            // already open at this location is updated.
            if ((await infoBox.GetPosition())?.Equals(location) == true)
            {
                await infoBox.SetContent(MarkupContainer(content, infoBox.Guid.ToString()));
            }
        }
    }
}
