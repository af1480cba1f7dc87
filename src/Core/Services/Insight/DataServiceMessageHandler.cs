/*
 * Sets up the base authorization handler from two configuration sections, so that calls to the
 * data endpoint carry a token for the identity scope.
 */
using DraveRa.Core.Models.Insight;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Configuration;

namespace DraveRa.Core.Services.Insight;

/// <summary>
/// Puts the signed-in user's access token on every request to the data endpoint.
/// </summary>
public class DataServiceMessageHandler : AuthorizationMessageHandler
{
    public DataServiceMessageHandler(IAccessTokenProvider provider, NavigationManager navigation, IConfiguration configuration)
        : base(provider, navigation)
    {
        // Get gives null for a missing section and the ! only hushes the warning, so a missing
        // section shows up as a null reference on the line below.
        var data = configuration.GetSection(nameof(DataConfiguration)).Get<DataConfiguration>()!;
        var identity = configuration.GetSection(nameof(IdentityConfiguration)).Get<IdentityConfiguration>()!;

        ConfigureHandler(authorizedUrls: new[] { data.Endpoint }, scopes: new[] { identity.ScopeUri });
    }
}
