using DraveRa.Core;
using DraveRa.Core.Models;
using Microsoft.Extensions.Configuration;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;

#nullable enable

namespace DraveRa.Core.Models.Insight
{
    /// <summary>
    /// Identity settings used to build the sign-in, reset and scope addresses for MSAL.
    /// </summary>
    public class IdentityConfiguration
    {
        public string TenantId { get; set; } = String.Empty;

        public string Domain { get; set; } = String.Empty;

        public string ClientId { get; set; } = String.Empty;

        public string SignUpSignInPolicyId { get; set; } = String.Empty;

        public string ResetPasswordPolicyId { get; set; } = String.Empty;

        public string Scope { get; set; } = String.Empty;

        public string RedirectUri { get; set; } = "/";

        /// <summary>
        /// ResetAction forms the last path segment of the reset redirect,
        /// "authentication/reset-callback", so it must match the page that handles that route.
        /// </summary>
        public string ResetAction = "reset-callback";

        /// <summary>
        /// A new state value is made for each read of the settings; the page that sends the reset
        /// request keeps it in sessionStorage under ResetAction, and the reset callback checks it.
        /// </summary>
        public string UriState = Guid.NewGuid().ToString("N");

        public bool ValidateAuthority { get; set; }

        public string ScopeUri
        {
            get
            {
                // The host is fixed and only ClientId and Scope vary, so an empty Scope leaves a
                // trailing slash.
                return $@"https://sample-tenant.example/{ClientId}/{Scope}";
            }
        }

        public string AuthoritySignInUri
        {
            get
            {
                return $@"https://{Domain}/{TenantId}/{SignUpSignInPolicyId}";
            }
        }

        /// <summary>
        /// baseUrl must end with "/", because "authentication/" is appended directly. A new nonce
        /// is made on each call, so two calls never give the same address.
        /// </summary>
        public string AuthorityResetUri(string baseUrl) => $@"https://{Domain}/{TenantId}/oauth2/v2.0/authorize?" +
            $@"client_id={ClientId}&p={ResetPasswordPolicyId}&redirect_uri={baseUrl}authentication/{ResetAction}&response_mode=query&response_type=id_token&scope=openid&nonce={Guid.NewGuid()}&state={UriState}";

    }
}
