using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Services.Insight;

namespace DraveRa.Insight.Wasm.Shared;

/// <summary>
/// ***********************************************
/// <para>
/// Component Class <c>CascadingContext</c></para>
/// <para>
/// Restricted page for establishing the cascading user context.</para>
/// </summary>
[Authorize]
public class CascadingContext : ComponentBase
{
    [Inject] private IDataService DataService { get; set; } = null!;

    [CascadingParameter]
    private Task<AuthenticationState> AuthenticationState { get; set; } = null!;

    [Parameter] public RenderFragment? InvalidContext { get; set; }

    [Parameter] public RenderFragment? ValidContext { get; set; }

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Gets or sets the IsAuthenticated parameter.</para>
    /// </summary>
    public bool IsAuthenticated { get; private set; }

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Gets or sets the UserProfile parameter.</para>
    /// </summary>
    public UserProfile UserProfile { get; private set; } = UserProfile.Empty();

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Gets or sets the UserLicense parameter.</para>
    /// </summary>
    public UserLicense UserLicense { get; private set; } = UserLicense.Empty();

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Gets or sets the AvailableRisks parameter.</para>
    /// </summary>
    public IEnumerable<Risk> AvailableRisks { get; private set; } = Enumerable.Empty<Risk>();

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Loads the user profile, user license and available risks for an authenticated user.</para>
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var authenticationState = await AuthenticationState;

        // A missing user or identity counts as unauthenticated rather than throwing.
        IsAuthenticated = authenticationState?.User?.Identity?.IsAuthenticated ?? false;

        // The profile starts as Empty, so this loads once per instance and reloads only while the
        // profile stays invalid.
        if (IsAuthenticated && !UserProfile.IsValid)
        {
            // Update user profile
            var userProfiles = await DataService.GetUserProfile();
            // The fallback keeps UserProfile non-null when no profile is returned and the mapping
            // yields null.
            UserProfile = DataService.Mapper.Map<UserProfile>(userProfiles.FirstOrDefault()) ?? UserProfile.Empty();

            // Update user license
            var userLicenses = await DataService.GetUserLicense();
            UserLicense = DataService.Mapper.Map<UserLicense>(userLicenses.FirstOrDefault()) ?? UserLicense.Empty();

            // Update available risks
            var risks = await DataService.GetRisks();
            // Unlike profile and licence, the risks have no Empty fallback and take the mapped
            // result as is.
            AvailableRisks = DataService.Mapper.Map<IEnumerable<Risk>>(risks);
        }
    }

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Cascades this context and renders the valid or invalid content.</para>
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<CascadingContext>>(0);
        // The value is not fixed, so consumers re-render whenever this context re-renders after
        // loading completes.
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            // Anonymous users and valid non-administrator profiles get ValidContext;
            // administrators and signed-in users whose profile is missing or invalid get
            // InvalidContext.
            if (!IsAuthenticated || ((UserProfile?.IsValid ?? false) && UserProfile?.IsAdministrator == false))
            {
                content.AddContent(3, ValidContext);
            }
            else
            {
                content.AddContent(4, InvalidContext);
            }
        }));
        builder.CloseComponent();
    }
}
