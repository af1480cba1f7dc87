// Stand-in for the reCAPTCHA api.js: grecaptcha.render draws a checkbox that calls back with a new token when ticked; the token expires when the box is unticked or after two minutes.
window.grecaptcha = {
    render: function (container, options) {
        var element = typeof container === "string" ? document.getElementById(container) : container;
        var label = document.createElement("label");
        var box = document.createElement("input");
        var timer;
        var expire = function () { box.checked = false; if (options["expired-callback"]) options["expired-callback"](); };
        box.type = "checkbox";
        label.className = "g-recaptcha";
        label.append(box, " I'm not a robot");
        box.onchange = function () {
            clearTimeout(timer);
            if (!box.checked) return expire();
            timer = setTimeout(expire, 120000);
            options.callback(Math.random().toString(36).slice(2) + Date.now().toString(36));
        };
        element.appendChild(label);
        return 0;
    }
};
