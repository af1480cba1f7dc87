// The app's own script: the WasmUiHelper functions that the components call through JS interop.
window.WasmUiHelper = {
    updateContent: function (id, html) {
        var element = document.getElementById(id);
        if (element) element.innerHTML = html || "";
    },
    bottomToolbar: function () {
        // A grid's minor toolbar (the select-all buttons) goes below its rows.
        document.querySelectorAll(".e-grid > .minorToolbar").forEach(function (e) { e.style.order = 1; });
    },
    openLink: function (url) {
        window.open(url, "_blank");
    },
    isFullScreenDisabled: function () {
        return !document.fullscreenEnabled;
    },
    isFullScreenActive: function () {
        return !!document.fullscreenElement;
    },
    openFullScreen: function () {
        return document.documentElement.requestFullscreen();
    },
    closeFullScreen: function () {
        return document.exitFullscreen();
    },
    downloadFile: function (fileName, mediaType, content) {
        var link = document.createElement("a");
        link.href = URL.createObjectURL(new Blob([content], { type: mediaType || "application/octet-stream" }));
        link.download = fileName;
        document.body.appendChild(link);
        link.click();
        link.remove();
        URL.revokeObjectURL(link.href);
    },
    renderRecaptcha: function (id, siteKey, dotNetRef) {
        // The reCAPTCHA script is loaded once, from the address in the settings, then draws the box.
        var render = function () {
            grecaptcha.render(id, {
                sitekey: siteKey,
                callback: function (token) { dotNetRef.invokeMethodAsync("OnSuccess", token); },
                "expired-callback": function () { dotNetRef.invokeMethodAsync("OnExpired"); },
                "error-callback": function () { dotNetRef.invokeMethodAsync("OnError", "error"); }
            });
        };
        if (window.grecaptcha) return render();
        var failed = function () { dotNetRef.invokeMethodAsync("OnError", "The reCAPTCHA script could not be loaded."); };
        fetch("appsettings.json").then(function (r) { return r.json(); }).then(function (settings) {
            var script = document.createElement("script");
            script.src = settings.LicenseConfiguration.GoogleRecaptchaScript;
            script.onload = render;
            script.onerror = failed;
            document.head.appendChild(script);
        }, failed);
    },
    // Pin mode of the map: after a press on its pushpin icon, the next release on the map (off its
    // controls) hands the pixel offset in the map's div to the component's method.
    prepareMapPushpin: function (mapGuid, mapDivId, objRef, method) {
        var div = document.getElementById(mapDivId), armed = false;
        div.addEventListener("mousedown", function (e) { if (e.target.closest(".pushpin-icon")) armed = true; }, true);
        div.addEventListener("mouseup", function (e) {
            if (!armed || e.target.closest(".map-control")) return;
            armed = false;
            var box = div.getBoundingClientRect();
            objRef.invokeMethodAsync(method, e.clientX - box.left, e.clientY - box.top);
        }, true);
    },
    // Makes the open tips (elements of the class) call the component's method when clicked.
    prepareMapInfoTip: function (infoTipGuid, className, objRef, method) {
        document.querySelectorAll("." + className).forEach(function (tip) {
            tip.onclick = function () { objRef.invokeMethodAsync(method); };
        });
    },
    prepareMapLegend: function (element, legend) {
        element.textContent = "";
        var title = element.appendChild(document.createElement("div"));
        title.className = "legend-title";
        title.textContent = legend.title;
        legend.cells.forEach(function (cell) {
            var row = element.appendChild(document.createElement("div")), swatch = document.createElement("span");
            row.className = "legend-cell";
            swatch.style.background = cell.backgroundColor;
            swatch.style.border = "1px solid " + cell.borderColor;
            row.appendChild(swatch);
            row.appendChild(document.createTextNode(cell.label));
        });
    },
    prepareMapMessage: function (element, html) {
        element.innerHTML = html || "";
    },
    // Tabs: the link's tab and the panel its href names become active, the other tabs of its list
    // and their panels inactive.
    clickTab: function (link) {
        link.closest("ul").querySelectorAll("a[href^='#']").forEach(function (other) {
            var panel = document.getElementById(other.getAttribute("href").substring(1));
            other.closest(".tab-item").classList.toggle("active", other === link);
            if (panel) panel.classList.toggle("active", other === link);
        });
        return false;
    }
};
