/*
 * On initialization, sends the user to the login route. It uses either the WebAssembly
 * authentication flow with a return address or a full page reload.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.WebUtilities;
using System;

namespace DraveRa.Insight.Wasm.Shared
{
    [Authorize]
    public class RedirectToRoot : ComponentBase
    {
        /// <summary>
        /// Defaults to true, so the return-address flow runs unless a parent passes false, which
        /// forces a full reload to the login page instead.
        /// </summary>
        [Parameter]
        public bool IsPassthrough { get; set; } = true;

        [Inject]
        private NavigationManager Navigation { get; set; }

        protected override void OnInitialized()
        {
            // If the path is "/reports/", trimming gives "reports", which AddQueryString appends
            // to the return URL as the action parameter.
            var action = Navigation.GetPath(false).Trim('/');

            // The return address travels in the navigation's history entry state, where the
            // authenticator view reads it.
            if (IsPassthrough)
                Navigation.NavigateToLogin("authentication/login", new InteractiveRequestOptions { Interaction = InteractionType.SignIn, ReturnUrl = QueryHelpers.AddQueryString(Navigation.BaseUri + Navigation.GetQueryString(), "action", action) });
            else
                Navigation.NavigateTo("authentication/login", true);
        }
    }
}
