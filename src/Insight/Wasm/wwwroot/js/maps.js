// The app's map bridge: the global MapsObjectManager keeps the map script's objects by Guid for the
// wrapper DraveRa.Core.Views.Map.Google, which calls it through JS interop.
window.MapsObjectManager = {
    objects: {},
    // Loads the map script once; later calls wait for the same load.
    load: function (url) {
        if (window.google && google.maps) return Promise.resolve();
        return this.loading || (this.loading = new Promise(function (resolve, reject) {
            var script = document.createElement("script");
            script.src = url;
            script.onload = resolve;
            script.onerror = reject;
            document.head.appendChild(script);
        }));
    },
    // Arguments: {mapsObject: guid} is the object kept under the Guid, {mapsConstant: "Type.NAME"}
    // the script's constant google.maps.Type.NAME; elements and references pass as they are.
    resolve: function (value) {
        var self = MapsObjectManager;
        if (Array.isArray(value)) return value.map(self.resolve);
        if (!value || Object.getPrototypeOf(value) !== Object.prototype) return value;
        if (value.mapsObject) return self.objects[value.mapsObject];
        if (value.mapsConstant) return value.mapsConstant.split(".").reduce(function (o, k) { return o[k]; }, google.maps);
        var result = {};
        Object.keys(value).forEach(function (k) { result[k] = self.resolve(value[k]); });
        return result;
    },
    // Results and events go back as plain JSON: positions and bounds as literals, arrays item by
    // item, a cluster as its centre, bounds and size.
    plain: function (value) {
        var self = MapsObjectManager;
        if (value === undefined || value === null || typeof value !== "object") return value === undefined ? null : value;
        if (value.toJSON) return value.toJSON();
        if (value.getArray) return value.getArray().map(self.plain);
        if (value.getSize) return { center: self.plain(value.getCenter()), bounds: self.plain(value.getBounds()), size: value.getSize() };
        if (Array.isArray(value)) return value.map(self.plain);
        var result = {};
        Object.keys(value).forEach(function (k) { if (typeof value[k] !== "function") result[k] = self.plain(value[k]); });
        return result;
    },
    create: function (guid, type) {
        var Type = type.split(".").reduce(function (o, k) { return o[k]; }, window);
        var args = [].slice.call(arguments, 2).map(this.resolve);
        this.objects[guid] = new (Function.prototype.bind.apply(Type, [null].concat(args)))();
    },
    createEach: function (type, guids, options) {
        var self = this;
        guids.forEach(function (guid, i) { self.create(guid, type, options[i]); });
    },
    invoke: function (guid, method) {
        var target = this.objects[guid];
        return this.plain(target[method].apply(target, [].slice.call(arguments, 2).map(this.resolve)));
    },
    invokeEach: function (guids, method, args) {
        var self = this;
        guids.forEach(function (guid, i) { self.invoke(guid, method, args[i]); });
    },
    // The callback gets the Guid of the object the event happened on and the event.
    listen: function (guids, name, callback) {
        var self = this;
        guids.forEach(function (guid) {
            google.maps.event.addListener(self.objects[guid], name, function (e) {
                callback.invokeMethodAsync("Invoke", guid, self.plain(e));
            });
        });
    },
    remove: function (guids) {
        var self = this;
        guids.forEach(function (guid) {
            var target = self.objects[guid];
            if (target && target.setMap) target.setMap(null);
            delete self.objects[guid];
        });
    },
    addControl: function (guid, position, element) {
        this.objects[guid].controls[this.resolve(position)].push(element);
    },
    // Only a control added at the position is shown or hidden; one shown not sticky hides again.
    toggleControl: function (guid, position, element, visible, isSticky) {
        if (this.objects[guid].controls[this.resolve(position)].getArray().indexOf(element) < 0) return;
        clearTimeout(element.mapsHide);
        element.style.display = visible ? "" : "none";
        if (visible && !isSticky) element.mapsHide = setTimeout(function () { element.style.display = "none"; }, 5000);
    },
    isFullScreen: function (guid) {
        var element = document.fullscreenElement;
        return !!element && element.contains(this.objects[guid].getDiv());
    },
    fromLatLngToPoint: function (guid, position) {
        var point = this.objects[guid].getProjection().fromLatLngToPoint(new google.maps.LatLng(position.lat, position.lng));
        return { x: point.x, y: point.y };
    },
    fromPointToLatLng: function (guid, point) {
        return this.objects[guid].getProjection().fromPointToLatLng(new google.maps.Point(point.x, point.y)).toJSON();
    },
    closeInfoWindow: function (guid) {
        this.objects[guid].close();
    }
};
