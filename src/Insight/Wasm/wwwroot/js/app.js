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
    }
};
