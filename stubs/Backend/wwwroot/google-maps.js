// Stand-in for the Google Maps JavaScript API (google.maps with places) and MarkerClustererPlus: a plain renderer that draws into the map's div by a Mercator projection of its centre and zoom, with places from places.json.
(function () {
    "use strict";
    var SIZE = 256, SVG = "http://www.w3.org/2000/svg", LIMIT = 85.0511;
    var placesUrl = new URL("places.json", document.currentScript.src).href;

    function listeners(target, name) {
        var all = target.__listeners || (target.__listeners = {});
        return all[name] || (all[name] = []);
    }
    var event = {
        addListener: function (target, name, handler) {
            var list = listeners(target, name);
            list.push(handler);
            return { remove: function () { list.splice(list.indexOf(handler), 1); } };
        },
        trigger: function (target, name) {
            var args = [].slice.call(arguments, 2);
            listeners(target, name).slice().forEach(function (h) { h.apply(target, args); });
        }
    };

    function clamp(v, min, max) { return Math.min(Math.max(v, min), max); }
    function style(element, css) { element.style.cssText += css; return element; }
    function html(tag, css, parent) {
        var element = style(document.createElement(tag), css || "");
        if (parent) parent.appendChild(element);
        return element;
    }

    function LatLng(lat, lng) {
        if (typeof lat === "object") { lng = lat.lng; lat = lat.lat; }
        this.latValue = +lat;
        this.lngValue = +lng;
    }
    LatLng.prototype.lat = function () { return this.latValue; };
    LatLng.prototype.lng = function () { return this.lngValue; };
    LatLng.prototype.toJSON = function () { return { lat: this.latValue, lng: this.lngValue }; };
    function latLng(v) { return v instanceof LatLng ? v : new LatLng(v); }

    function LatLngBounds(sw, ne) {
        this.south = 90; this.west = 180; this.north = -90; this.east = -180;
        if (sw) this.extend(sw);
        if (ne) this.extend(ne);
    }
    LatLngBounds.prototype.extend = function (p) {
        p = latLng(p);
        this.south = Math.min(this.south, p.lat()); this.north = Math.max(this.north, p.lat());
        this.west = Math.min(this.west, p.lng()); this.east = Math.max(this.east, p.lng());
        return this;
    };
    LatLngBounds.prototype.toJSON = function () { return { north: this.north, south: this.south, east: this.east, west: this.west }; };
    function bounds(v) { return v instanceof LatLngBounds ? v : new LatLngBounds({ lat: v.south, lng: v.west }, { lat: v.north, lng: v.east }); }

    function Point(x, y) { this.x = x; this.y = y; }

    // World coordinates: the whole world is SIZE x SIZE at zoom 0, doubling with each zoom.
    var projection = {
        fromLatLngToPoint: function (p) {
            p = latLng(p);
            var s = Math.sin(clamp(p.lat(), -LIMIT, LIMIT) * Math.PI / 180);
            return new Point(SIZE * (0.5 + p.lng() / 360), SIZE * (0.5 - Math.log((1 + s) / (1 - s)) / (4 * Math.PI)));
        },
        fromPointToLatLng: function (p) {
            return new LatLng(Math.atan(Math.sinh(Math.PI * (1 - 2 * p.y / SIZE))) * 180 / Math.PI, (p.x / SIZE - 0.5) * 360);
        }
    };

    function MVCArray(onPush) { this.items = []; this.onPush = onPush; }
    MVCArray.prototype.push = function (item) { this.items.push(item); if (this.onPush) this.onPush(item); return this.items.length; };
    MVCArray.prototype.getArray = function () { return this.items; };

    var ControlPosition = { TOP_LEFT: "TOP_LEFT", TOP_CENTER: "TOP_CENTER", LEFT_TOP: "LEFT_TOP", LEFT_CENTER: "LEFT_CENTER", RIGHT_TOP: "RIGHT_TOP", BOTTOM_CENTER: "BOTTOM_CENTER", BOTTOM_RIGHT: "BOTTOM_RIGHT" };
    var corners = {
        TOP_LEFT: "top:0;left:0", LEFT_TOP: "top:48px;left:0;flex-direction:column", LEFT_CENTER: "top:50%;left:0;flex-direction:column;transform:translateY(-50%)",
        TOP_CENTER: "top:0;left:50%;transform:translateX(-50%)", RIGHT_TOP: "top:0;right:0;flex-direction:column;align-items:flex-end",
        BOTTOM_CENTER: "bottom:0;left:50%;transform:translateX(-50%)", BOTTOM_RIGHT: "bottom:0;right:0"
    };

    // Shared by the drawn objects: options, the map they are on, and their element in a layer.
    var Overlay = {
        setOptions: function (options) {
            var self = this;
            Object.keys(options || {}).forEach(function (k) { if (options[k] !== undefined) self.opts[k] = options[k]; });
            if (options && "map" in options) this.attach(options.map);
            this.draw();
        },
        attach: function (map) {
            if (this.map === map) return;
            if (this.map) { this.map.overlays.splice(this.map.overlays.indexOf(this), 1); this.el.remove(); }
            this.map = map || null;
            if (map) { map.overlays.push(this); map[this.layer].appendChild(this.el); }
        },
        setMap: function (map) { this.setOptions({ map: map }); },
        setVisible: function (visible) { this.setOptions({ visible: visible }); },
        getVisible: function () { return this.opts.visible !== false; },
        // Mouse events of the element become the object's events, with the position under the mouse.
        wire: function () {
            var self = this;
            this.el.__overlay = this;
            [["mouseenter", "mouseover"], ["mouseleave", "mouseout"]].forEach(function (pair) {
                self.el.addEventListener(pair[0], function (e) { event.trigger(self, pair[1], self.map.mouse(e)); });
            });
        }
    };
    function overlay(Type, layer) { Object.assign(Type.prototype, Overlay, { layer: layer }); }

    function Map(div, options) {
        var self = this;
        this.div = div; this.overlays = []; this.controls = {};
        this.opts = { zoom: 2, center: { lat: 0, lng: 0 }, minZoom: 0, maxZoom: 20, mapTypeId: MapTypeId.ROADMAP };
        div.textContent = "";
        style(div, "position:relative;overflow:hidden;user-select:none");
        this.svg = style(document.createElementNS(SVG, "svg"), "position:absolute;left:0;top:0;pointer-events:none");
        div.appendChild(this.svg);
        this.grid = document.createElementNS(SVG, "path");
        this.svg.appendChild(this.grid);
        this.shapes = this.svg;
        this.pane = html("div", "position:absolute;left:0;top:0;z-index:1", div);
        this.floats = html("div", "position:absolute;left:0;top:0;z-index:6", div);
        this.floats.className = "gm-float";
        Object.keys(ControlPosition).forEach(function (k) {
            var box = html("div", "position:absolute;display:flex;gap:4px;margin:6px;z-index:5;" + corners[k], div);
            box.className = "gm-control";
            self.controls[k] = new MVCArray(function (element) { box.appendChild(element); });
        });
        this.setOptions(options);
        if (this.opts.zoomControl !== false) this.addZoomControl();
        this.listen();
        new ResizeObserver(function () { self.draw(); }).observe(div);
    }
    Map.prototype = {
        setOptions: function (options) {
            var self = this;
            Object.keys(options || {}).forEach(function (k) { if (options[k] !== undefined) self.opts[k] = options[k]; });
            this.div.style.cursor = this.opts.draggableCursor || "grab";
            this.setView(this.opts.center, this.opts.zoom);
        },
        getDiv: function () { return this.div; },
        getProjection: function () { return projection; },
        getZoom: function () { return this.opts.zoom; },
        setZoom: function (zoom) { this.setView(this.opts.center, zoom); },
        setCenter: function (center) { this.setView(center, this.opts.zoom); },
        setMapTypeId: function (id) { this.opts.mapTypeId = id; this.draw(); },
        setView: function (center, zoom) {
            var before = this.opts.zoom;
            center = latLng(center);
            this.opts.center = new LatLng(clamp(center.lat(), -LIMIT, LIMIT), clamp(center.lng(), -180, 180));
            this.opts.zoom = Math.round(clamp(zoom, this.opts.minZoom, this.opts.maxZoom));
            if (this.opts.zoom !== before) event.trigger(this, "zoom_changed");
            this.draw();
        },
        scale: function () { return Math.pow(2, this.opts.zoom); },
        size: function () { return { w: this.div.clientWidth, h: this.div.clientHeight }; },
        // Pixels in the div, from and to positions.
        toPixel: function (p) {
            var world = projection.fromLatLngToPoint(p), c = projection.fromLatLngToPoint(this.opts.center), s = this.size(), k = this.scale();
            return { x: (world.x - c.x) * k + s.w / 2, y: (world.y - c.y) * k + s.h / 2 };
        },
        fromPixel: function (x, y) {
            var c = projection.fromLatLngToPoint(this.opts.center), s = this.size(), k = this.scale();
            return projection.fromPointToLatLng(new Point(c.x + (x - s.w / 2) / k, c.y + (y - s.h / 2) / k));
        },
        mouse: function (e) {
            var box = this.div.getBoundingClientRect();
            return { latLng: this.fromPixel(e.clientX - box.left, e.clientY - box.top) };
        },
        // The view's box; a view wider than the world spans all longitudes.
        getBounds: function () {
            var s = this.size(), sw = this.fromPixel(0, s.h), ne = this.fromPixel(s.w, 0), wide = s.w >= SIZE * this.scale();
            return new LatLngBounds({ lat: clamp(sw.lat(), -LIMIT, LIMIT), lng: wide ? -180 : clamp(sw.lng(), -180, 180) },
                { lat: clamp(ne.lat(), -LIMIT, LIMIT), lng: wide ? 180 : clamp(ne.lng(), -180, 180) });
        },
        // The largest zoom that shows the box inside the padding, centred there.
        fitBounds: function (box, padding) {
            box = bounds(box);
            padding = padding || {};
            var s = this.size(), w = Math.max(1, s.w - (padding.left || 0) - (padding.right || 0)), h = Math.max(1, s.h - (padding.top || 0) - (padding.bottom || 0));
            var a = projection.fromLatLngToPoint({ lat: box.north, lng: box.west }), b = projection.fromLatLngToPoint({ lat: box.south, lng: box.east });
            var zoom = Math.floor(Math.log2(Math.min(w / Math.max(b.x - a.x, 1e-9), h / Math.max(b.y - a.y, 1e-9))));
            zoom = clamp(zoom, this.opts.minZoom, this.opts.maxZoom);
            var k = Math.pow(2, zoom), dx = ((padding.left || 0) - (padding.right || 0)) / 2 / k, dy = ((padding.top || 0) - (padding.bottom || 0)) / 2 / k;
            this.setView(projection.fromPointToLatLng(new Point((a.x + b.x) / 2 - dx, (a.y + b.y) / 2 - dy)), zoom);
        },
        // Redraws the grid and every object, raises bounds_changed, and idle once the view rests.
        draw: function () {
            var self = this, s = this.size(), hybrid = this.opts.mapTypeId === MapTypeId.HYBRID, d = "";
            this.div.style.background = hybrid ? "#3d4a3a" : "#dfeef2";
            this.svg.setAttribute("width", s.w);
            this.svg.setAttribute("height", s.h);
            for (var lng = -180; lng <= 180; lng += 30) {
                var top = this.toPixel({ lat: LIMIT, lng: lng }), bottom = this.toPixel({ lat: -LIMIT, lng: lng });
                d += "M" + top.x + "," + top.y + "V" + bottom.y;
            }
            for (var lat = -60; lat <= 60; lat += 30) {
                var left = this.toPixel({ lat: lat, lng: -180 }), right = this.toPixel({ lat: lat, lng: 180 });
                d += "M" + left.x + "," + left.y + "H" + right.x;
            }
            var nw = this.toPixel({ lat: LIMIT, lng: -180 }), se = this.toPixel({ lat: -LIMIT, lng: 180 });
            d += "M" + nw.x + "," + nw.y + "H" + se.x + "V" + se.y + "H" + nw.x + "Z";
            this.grid.setAttribute("d", d);
            this.grid.setAttribute("style", "fill:none;stroke-width:1;stroke:" + (hybrid ? "#8fa08a" : "#9fbfc9"));
            this.overlays.forEach(function (o) { o.draw(); });
            event.trigger(this, "bounds_changed");
            clearTimeout(this.idle);
            this.idle = setTimeout(function () { event.trigger(self, "idle"); }, 300);
        },
        addZoomControl: function () {
            var self = this, box = html("div", "display:flex;flex-direction:column;background:#fff;border-radius:3px;box-shadow:0 1px 4px rgba(0,0,0,.3)");
            [["+", 1], ["\u2212", -1]].forEach(function (b) {
                var button = html("button", "width:28px;height:28px;border:0;background:none;font-size:18px;cursor:pointer", box);
                button.textContent = b[0];
                button.title = b[1] > 0 ? "Zoom in" : "Zoom out";
                button.onclick = function () { self.setZoom(self.opts.zoom + b[1]); };
            });
            this.controls[(this.opts.zoomControlOptions || {}).position || ControlPosition.RIGHT_TOP].push(box);
        },
        // Dragging pans; a click, a right click and the wheel go to the map, or to the object clicked.
        listen: function () {
            var self = this, div = this.div;
            div.addEventListener("mousedown", function (e) {
                if (e.button !== 0 || e.target.closest(".gm-control, .gm-float")) return;
                var target = e.target.closest("[data-overlay]"), shape = target && target.__overlay;
                var start = { x: e.clientX, y: e.clientY }, center = projection.fromLatLngToPoint(self.opts.center), moved = false;
                var origin = shape && shape.opts.draggable ? self.toPixel(shape.getPosition()) : null;
                function move(m) {
                    var dx = m.clientX - start.x, dy = m.clientY - start.y;
                    if (!moved && Math.abs(dx) + Math.abs(dy) < 4) return;
                    moved = true;
                    if (origin) {
                        shape.setPosition(self.fromPixel(origin.x + dx, origin.y + dy));
                        event.trigger(shape, "drag", { latLng: shape.getPosition() });
                    } else {
                        var k = self.scale();
                        self.setCenter(projection.fromPointToLatLng(new Point(center.x - dx / k, center.y - dy / k)));
                    }
                }
                function up() {
                    document.removeEventListener("mousemove", move);
                    document.removeEventListener("mouseup", up);
                    if (moved && origin) event.trigger(shape, "dragend", { latLng: shape.getPosition() });
                    else if (!moved) event.trigger(shape || self, "click", shape && shape.getPosition ? { latLng: shape.getPosition() } : self.mouse(e));
                }
                document.addEventListener("mousemove", move);
                document.addEventListener("mouseup", up);
            });
            div.addEventListener("contextmenu", function (e) {
                if (e.target.closest(".gm-control, .gm-float")) return;
                e.preventDefault();
                event.trigger(self, "contextmenu", self.mouse(e));
            });
            div.addEventListener("wheel", function (e) {
                if (e.target.closest(".gm-control, .gm-float")) return;
                e.preventDefault();
                var box = div.getBoundingClientRect(), x = e.clientX - box.left, y = e.clientY - box.top, at = self.fromPixel(x, y), s = self.size();
                var zoom = clamp(self.opts.zoom + (e.deltaY < 0 ? 1 : -1), self.opts.minZoom, self.opts.maxZoom), k = Math.pow(2, zoom), p = projection.fromLatLngToPoint(at);
                self.setView(projection.fromPointToLatLng(new Point(p.x - (x - s.w / 2) / k, p.y - (y - s.h / 2) / k)), zoom);
            }, { passive: false });
        }
    };

    var MapTypeId = { ROADMAP: "roadmap", HYBRID: "hybrid" };
    var Animation = { DROP: 2 };
    var pin = "data:image/svg+xml," + encodeURIComponent("<svg xmlns='http://www.w3.org/2000/svg' width='20' height='30'><path d='M10 29C4 19 1 15 1 10a9 9 0 0 1 18 0c0 5-3 9-9 19z' fill='#e74c3c'/></svg>");

    function Marker(options) {
        this.opts = { visible: true };
        this.el = html("img", "position:absolute;transform:translate(-50%,-100%);display:none");
        this.el.dataset.overlay = "marker";
        this.el.draggable = false;
        this.wire();
        this.setOptions(options);
    }
    overlay(Marker, "pane");
    Object.assign(Marker.prototype, {
        getPosition: function () { return this.opts.position ? latLng(this.opts.position) : null; },
        setPosition: function (position) { this.setOptions({ position: position }); },
        setAnimation: function (animation) {
            if (animation === Animation.DROP && this.el.animate)
                this.el.animate([{ transform: "translate(-50%,-400%)" }, { transform: "translate(-50%,-100%)" }], { duration: 400, easing: "ease-in" });
        },
        draw: function () {
            if (!this.map) return;
            var p = this.map.toPixel(this.opts.position);
            if (this.el.getAttribute("src") !== (this.opts.icon || pin)) this.el.src = this.opts.icon || pin;
            style(this.el, "left:" + p.x + "px;top:" + p.y + "px;z-index:" + (this.opts.zIndex || 0) + ";cursor:" + (this.opts.cursor || "pointer") +
                ";display:" + (this.getVisible() && !this.clustered ? "block" : "none"));
        }
    });

    function Polyline(options) {
        this.opts = this.opts || { visible: true, strokeColor: "#000000", strokeOpacity: 1, strokeWeight: 3 };
        this.el = document.createElementNS(SVG, this.tag);
        this.el.dataset.overlay = this.tag;
        this.wire();
        this.setOptions(options);
    }
    overlay(Polyline, "shapes");
    Object.assign(Polyline.prototype, {
        tag: "polyline",
        setPath: function (path) { this.setOptions({ path: path }); },
        getPath: function () { var a = new MVCArray(); (this.opts.path || []).forEach(function (p) { a.push(latLng(p)); }); return a; },
        points: function (path) { var map = this.map; return (path || []).map(function (p) { var q = map.toPixel(p); return q.x + "," + q.y; }); },
        draw: function () {
            if (!this.map) return;
            this.el.setAttribute("points", this.points(this.opts.path).join(" "));
            this.paint("fill:none;pointer-events:" + (this.opts.clickable === false ? "none" : "stroke"));
        },
        paint: function (css) {
            var o = this.opts;
            this.el.setAttribute("style", css + ";stroke:" + o.strokeColor + ";stroke-opacity:" + o.strokeOpacity + ";stroke-width:" + o.strokeWeight +
                ";cursor:" + (o.cursor || "pointer") + ";display:" + (this.getVisible() ? "inline" : "none"));
        }
    });

    // A polygon's paths are one path or a list of paths.
    function Polygon(options) {
        this.opts = { visible: true, strokeColor: "#000000", strokeOpacity: 1, strokeWeight: 3, fillColor: "#000000", fillOpacity: 0.3 };
        Polyline.call(this, options);
    }
    overlay(Polygon, "shapes");
    Object.assign(Polygon.prototype, {
        tag: "path",
        points: Polyline.prototype.points,
        paint: Polyline.prototype.paint,
        draw: function () {
            if (!this.map) return;
            var self = this, paths = this.opts.paths || [];
            if (paths.length && !Array.isArray(paths[0])) paths = [paths];
            this.el.setAttribute("d", paths.map(function (p) { return "M" + self.points(p).join("L") + "Z"; }).join(""));
            this.paint("fill-rule:evenodd;fill:" + this.opts.fillColor + ";fill-opacity:" + this.opts.fillOpacity +
                ";pointer-events:" + (this.opts.clickable === false ? "none" : "visiblePainted"));
        }
    });

    // A box of HTML at its position, or above the marker it was opened on.
    function InfoWindow(options) {
        this.opts = {};
        this.el = html("div", "position:absolute;width:max-content;transform:translate(-50%,-100%);background:#fff;border-radius:6px;box-shadow:0 2px 8px rgba(0,0,0,.35);padding:8px;z-index:10");
        this.setOptions(options);
    }
    overlay(InfoWindow, "floats");
    Object.assign(InfoWindow.prototype, {
        open: function (map, anchor) {
            if (map && !(map instanceof Map)) { anchor = map.anchor; map = map.map; }
            this.anchor = anchor || null;
            this.pan = true;
            this.attach(map);
            this.draw();
        },
        close: function () { this.attach(null); },
        setContent: function (content) { this.setOptions({ content: content }); },
        getPosition: function () { return this.anchor ? this.anchor.getPosition() : this.opts.position ? latLng(this.opts.position) : null; },
        draw: function () {
            var position = this.getPosition();
            if (!this.map || !position) return;
            if (this.shown !== this.opts.content) { this.el.innerHTML = this.shown = this.opts.content || ""; this.pan = true; }
            var p = this.map.toPixel(position), lift = this.anchor ? Math.min((this.anchor.opts.anchorPoint || { y: 0 }).y, -this.anchor.el.offsetHeight) - 6 : -6;
            style(this.el, "left:" + p.x + "px;top:" + (p.y + lift) + "px;max-width:" + (this.opts.maxWidth || 400) + "px");
            if (this.pan && !this.opts.disableAutoPan) {
                // Pans the map so that the box shows inside it, its top first.
                this.pan = false;
                var box = this.el.getBoundingClientRect(), div = this.map.div.getBoundingClientRect(), s = this.map.size();
                var dx = box.left < div.left + 10 ? div.left + 10 - box.left : Math.min(0, div.right - 10 - box.right);
                var dy = box.top < div.top + 10 ? div.top + 10 - box.top : Math.min(0, div.bottom - 10 - box.bottom);
                if (dx || dy) this.map.setCenter(this.map.fromPixel(s.w / 2 - dx, s.h / 2 - dy));
            }
        }
    });

    // Puts the markers near each other (in cells of 60 pixels) into counted cluster icons.
    function MarkerClusterer(map, markers, options) {
        var self = this, o = this.opts = options || {};
        this.markers = [];
        this.icons = [];
        this.el = html("div", "position:absolute;left:0;top:0");
        this.styles = o.styles || (o.imageSizes || [53, 56, 66, 78, 90]).map(function (size, i) {
            return { url: (o.imagePath || "") + (i + 1) + "." + (o.imageExtension || "png"), width: size, height: size };
        });
        this.attach(map);
        event.addListener(map, "zoom_changed", function () { self.repaint(); });
        this.addMarkers(markers || [], false);
    }
    overlay(MarkerClusterer, "pane");
    Object.assign(MarkerClusterer.prototype, {
        addMarkers: function (markers, noDraw) { this.markers = this.markers.concat(markers); if (!noDraw) this.repaint(); },
        clearMarkers: function () { this.markers.forEach(function (m) { m.clustered = false; m.draw(); }); this.markers = []; this.repaint(); },
        repaint: function () {
            var self = this, o = this.opts, k = this.map.scale(), cells = {};
            this.el.textContent = "";
            this.icons = [];
            this.markers.forEach(function (m) { m.clustered = false; });
            if (o.maxZoom == null || this.map.getZoom() <= o.maxZoom) {
                this.markers.filter(function (m) { return m.map && (!o.ignoreHidden || m.getVisible()); }).forEach(function (m) {
                    var p = projection.fromLatLngToPoint(m.getPosition()), key = Math.floor(p.x * k / 60) + ":" + Math.floor(p.y * k / 60);
                    (cells[key] = cells[key] || []).push(m);
                });
            }
            Object.keys(cells).map(function (key) { return cells[key]; }).filter(function (c) { return c.length >= (o.minimumClusterSize || 2); }).forEach(function (members) {
                var box = new LatLngBounds();
                members.forEach(function (m) { m.clustered = true; box.extend(m.getPosition()); });
                var first = members[0].getPosition(), center = o.averageCenter ? new LatLng(members.reduce(function (a, m) { return a + m.getPosition().lat(); }, 0) / members.length,
                    members.reduce(function (a, m) { return a + m.getPosition().lng(); }, 0) / members.length) : first;
                var cluster = { getCenter: function () { return center; }, getBounds: function () { return box; }, getSize: function () { return members.length; } };
                var s = self.styles[Math.min(self.styles.length - 1, String(members.length).length - 1)];
                var icon = html("div", "position:absolute;transform:translate(-50%,-50%);cursor:pointer;display:flex;align-items:center;justify-content:center;background:url('" + s.url +
                    "') center/contain no-repeat;width:" + s.width + "px;height:" + s.height + "px;color:" + (s.textColor || "#000") + ";font-size:" + (s.textSize || 11) + "px;font-weight:bold;z-index:16000", self.el);
                icon.className = o.clusterClass || "cluster";
                icon.textContent = members.length;
                icon.addEventListener("mouseenter", function () { event.trigger(self, "mouseover", cluster); });
                icon.addEventListener("mouseleave", function () { event.trigger(self, "mouseout", cluster); });
                icon.addEventListener("mousedown", function (e) { e.stopPropagation(); });
                icon.addEventListener("click", function () {
                    event.trigger(self, "click", cluster);
                    if (o.zoomOnClick !== false) self.map.fitBounds(box);
                });
                self.icons.push({ el: icon, center: center });
            });
            this.markers.forEach(function (m) { m.draw(); });
            this.draw();
        },
        draw: function () {
            var map = this.map;
            if (map) this.icons.forEach(function (i) { var p = map.toPixel(i.center); style(i.el, "left:" + p.x + "px;top:" + p.y + "px"); });
        }
    });

    // The places of places.json (after its comment line) whose name holds the text, inside the bounds when given.
    var named = fetch(placesUrl).then(function (r) { return r.text(); })
        .then(function (text) { return JSON.parse(text.replace(/^\/\/.*/, "")); }).catch(function () { return []; });
    function Autocomplete(input, options) {
        var self = this, list = html("div", "position:fixed;z-index:10000;background:#fff;box-shadow:0 2px 6px rgba(0,0,0,.3);display:none", document.body);
        this.opts = options || {};
        this.place = null;
        function choose(place, name) {
            list.style.display = "none";
            input.value = place ? place.name : name;
            self.place = place ? { name: place.name, geometry: { location: new LatLng(place.lat, place.lng) } } : { name: name };
            event.trigger(self, "place_changed");
        }
        function matches(text) {
            var b = self.opts.bounds;
            return named.then(function (places) {
                return places.filter(function (p) {
                    return text && p.name.toLowerCase().indexOf(text.toLowerCase()) >= 0 && (!b || (p.lat <= b.north && p.lat >= b.south && p.lng <= b.east && p.lng >= b.west));
                }).slice(0, 5);
            });
        }
        input.addEventListener("input", function () {
            matches(input.value.trim()).then(function (found) {
                var box = input.getBoundingClientRect();
                list.textContent = "";
                found.forEach(function (p) {
                    var item = html("div", "padding:4px 8px;cursor:pointer", list);
                    item.className = "pac-item";
                    item.textContent = p.name;
                    item.onmousedown = function (e) { e.preventDefault(); choose(p); };
                });
                style(list, "left:" + box.left + "px;top:" + box.bottom + "px;min-width:" + box.width + "px;display:" + (found.length ? "block" : "none"));
            });
        });
        input.addEventListener("keydown", function (e) {
            if (e.key !== "Enter") return;
            var text = input.value.trim();
            matches(text).then(function (found) { choose(found[0], text); });
        });
        input.addEventListener("blur", function () { list.style.display = "none"; });
    }
    Autocomplete.prototype.getPlace = function () { return this.place; };

    // Draws nothing: the stand-in's places need no attributions.
    function PlacesService(element) { this.element = element; }

    window.google = window.google || {};
    window.google.maps = {
        Map: Map, Marker: Marker, Polyline: Polyline, Polygon: Polygon, InfoWindow: InfoWindow, LatLng: LatLng, LatLngBounds: LatLngBounds, Point: Point,
        MVCArray: MVCArray, ControlPosition: ControlPosition, MapTypeId: MapTypeId, Animation: Animation, event: event,
        places: { Autocomplete: Autocomplete, PlacesService: PlacesService }
    };
    window.MarkerClusterer = MarkerClusterer;
})();
