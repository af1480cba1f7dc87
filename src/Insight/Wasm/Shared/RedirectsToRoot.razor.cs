using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using System;

namespace DraveRa.Insight.Wasm.Shared
{
    [Authorize]
    public class RedirectToRoot : ComponentBase
    {
        [Parameter]
        public bool IsPassthrough { get; set; } = true;

        [Inject]
        private NavigationManager Navigation { get; set; }

        protected override void OnInitialized()
        {
            // The current path without its slashes is sent as the action query value so it can be
            // restored after login.
            var action = Navigation.GetPath(false).Trim('/');

            var returnUrl = string.Empty;
            if (IsPassthrough)
                returnUrl = $"returnUrl={Uri.EscapeDataString(QueryHelpers.AddQueryString(Navigation.BaseUri + Navigation.GetQueryString(), "action", action))}";

            // Without passthrough the return address is empty and the navigation forces a full
            // page load.
            Navigation.NavigateTo($"authentication/login?{returnUrl}", !IsPassthrough);
        }
    }
}
