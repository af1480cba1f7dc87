/*
 * Runs the authentication callback page of the WebAssembly client. It either renders
 * RemoteAuthenticatorView with a MessageBox for each login, logout and profile state, or handles a
 * return from the configured reset action by itself. OnInitialized reads a message from the query
 * or the history state, checks a reset return against the state kept in sessionStorage, and
 * subscribes to location changes. OnLocationChanged reads the message again after each navigation
 * and, by the code it contains, follows a target quoted in it, starts a reset at the authority, or
 * goes back to the redirect URI. The message, isReset and isResetFailed fields link these handlers
 * to the render methods.
 */
namespace DraveRa.Insight.Wasm.Pages;
#region USINGS

using DraveRa.Insight.Wasm.Shared;
using DraveRa.Insight.Wasm.Shared.Layouts;

using System;
using System.Linq;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;

using Core.Models.Insight;
using Core = DraveRa.Core;

#endregion
/// <summary>
/// AllowAnonymous lets signed-out users reach this page despite Authorize, which they must do to
/// log in.
/// </summary>
[Authorize, AllowAnonymous]
[Layout(typeof(RootLayout)), Route("/authentication/{action}")]
public class Authentication : ComponentBase, IDisposable
{
    #region PROPERTIES

    /// <summary>
    /// The IdentityConfiguration section is looked up by the type's name, both here at start-up and
    /// again on every location change.
    /// </summary>
    [Inject]
    protected IConfiguration Configuration { get; set; } = null!;

    [Inject]
    private NavigationManager Navigation { get; set; } = null!;

    [Inject]
    private IJSRuntime JsRuntime { get; set; } = null!;

    /// <summary>
    /// Bound from the {action} route segment, such as a login, logout, register or profile action
    /// or the configured reset action.
    /// </summary>
    [Parameter] public string Action { get; set; } = string.Empty;
    #endregion

    #region METHODS

    protected override void OnInitialized()
    {
        // The message may be null after this call, which is why the IsTry properties use
        // null-conditional checks. Without a message query, it is the one the authenticator view
        // hands over in the history entry state.
        _ = this.Navigation.TryGetQueryValue<string>("message", out this.message);
        this.message ??= this.Navigation.HistoryEntryState;

        var identityConfiguration =
            this.Configuration.GetSection(typeof(IdentityConfiguration).Name).Get<IdentityConfiguration>();
        // The match ignores case, so the configured reset action and the route segment may differ
        // in case.
        this.isReset = identityConfiguration.ResetAction.Equals(this.Action, StringComparison.OrdinalIgnoreCase);

        if (this.isReset)
        {
            _ = this.Navigation.TryGetQueryValue<string>("state", out var state);
            _ = this.Navigation.TryGetQueryValue<string>("error", out var error);
            // The cast succeeds only where the JS runtime runs in-process, as in WebAssembly,
            // which allows these synchronous sessionStorage calls.
            var storage = (IJSInProcessRuntime)this.JsRuntime;
            var storedState = storage.Invoke<string?>("sessionStorage.getItem", identityConfiguration.ResetAction);
            // Removing the item right after reading it makes the stored state single-use: a second
            // arrival with the same state finds nothing and fails.
            storage.InvokeVoid("sessionStorage.removeItem", identityConfiguration.ResetAction);
            // To prevent XSSI attack, validate state against the value we stored in sessionStorage before the password reset request
            // Response has to carry that state; an error other than access_denied (a cancelled reset) rejects it
            this.isResetFailed = string.IsNullOrEmpty(storedState) || !storedState.Equals(state, StringComparison.Ordinal) ||
                                 !string.IsNullOrWhiteSpace(error) &&
                                 !"access_denied".Equals(error,
                                     StringComparison.CurrentCultureIgnoreCase);
        
            if (this.isResetFailed)
            {
                // On failure the provider's error_description replaces the message, and
                // BuildRenderTree shows it in the error box.
                _ = this.Navigation.TryGetQueryValue<string>("error_description", out this.message);
            }
            else
            {
                this.Navigation.NavigateTo(identityConfiguration.RedirectUri);
            }
        }
        
        // if this was registration or profile, just redirect to home since we don't want any of this page to show
        if (RemoteAuthenticationActions.IsAction("register", this.Action) || RemoteAuthenticationActions.IsAction("profile", this.Action))
        {
            // Passing false keeps this a client-side navigation instead of a full page reload.
            this.Navigation.NavigateTo(identityConfiguration.RedirectUri, false);
        }

        // Subscribed last and removed in Dispose; every later navigation is handled in
        // OnLocationChanged.
        this.Navigation.LocationChanged += this.OnLocationChanged;
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Standard dispose pattern; only managed cleanup exists, which is the event unsubscription.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.Navigation.LocationChanged -= this.OnLocationChanged;
        }
    }

    /// <summary>
    /// Every builder call has its own sequence number (0 to 14) across both branches, which Blazor
    /// needs to diff the tree. A successful reset renders nothing, because the page is already
    /// navigating away.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!this.isReset)
        {
            builder.OpenComponent<RemoteAuthenticatorView>(0);
            builder.AddAttribute(1, nameof(RemoteAuthenticatorView.Action), this.Action);
            builder.AddAttribute(2, nameof(RemoteAuthenticatorView.LoggingIn),
                this.ProgressBox(Resources.Messages.Authorizing.Value));
            builder.AddAttribute(3, nameof(RemoteAuthenticatorView.CompletingLoggingIn),
                this.ProgressBox(Resources.Messages.Authorizing.Value));
            builder.AddAttribute(4, nameof(RemoteAuthenticatorView.LogInFailed), this.LogInFailedBox());
            builder.AddAttribute(5, nameof(RemoteAuthenticatorView.LogOut),
                this.ProgressBox(Resources.Messages.LoggingOut.Value));
            builder.AddAttribute(6, nameof(RemoteAuthenticatorView.CompletingLogOut),
                this.ProgressBox(Resources.Messages.LoggingOut.Value));
            builder.AddAttribute(7, nameof(RemoteAuthenticatorView.LogOutFailed), this.LogOutFailedBox());
            // After logout there is no error text to show, so the message is left out.
            builder.AddAttribute(8, nameof(RemoteAuthenticatorView.LogOutSucceeded),
                this.ActionBox(Resources.Messages.LoggedOut.Value, false));
            builder.AddAttribute(9, nameof(RemoteAuthenticatorView.Registering),
                this.ProgressBox(Resources.Messages.CreatingProfile.Value));
            builder.AddAttribute(10, nameof(RemoteAuthenticatorView.UserProfile),
                this.ProgressBox(Resources.Messages.LoadingProfile.Value));
            builder.CloseComponent();
            return;
        }

        if (this.isResetFailed)
        {
            builder.OpenComponent<MessageBox>(11);
            builder.AddAttribute(12, "IsLogoutShown", true);
            builder.AddAttribute(13, "Text", Resources.Messages.LogInError.Value);
            builder.AddAttribute(14, "Message", this.message);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Returns a deferred fragment that RemoteAuthenticatorView renders for in-progress states; the
    /// text is captured when the fragment is built.
    /// </summary>
    private RenderFragment ProgressBox(string text) => builder =>
    {
        builder.OpenComponent<MessageBox>(0);
        builder.AddAttribute(1, "IsProgressShown", true);
        builder.AddAttribute(2, "Text", text);
        builder.CloseComponent();
    };

    /// <summary>
    /// isMessageShown adds the current message field, read when the fragment renders rather than
    /// when it is built.
    /// </summary>
    private RenderFragment ActionBox(string text, bool isMessageShown) => builder =>
    {
        builder.OpenComponent<MessageBox>(0);
        builder.AddAttribute(1, "IsActionShown", true);
        builder.AddAttribute(2, "Text", text);

        if (isMessageShown)
        {
            builder.AddAttribute(3, "Message", this.message);
        }

        builder.CloseComponent();
    };

    /// <summary>
    /// The string argument from RemoteAuthenticatorView is ignored and the shared message is used
    /// instead. Nothing is drawn for reset or retry codes, because OnLocationChanged navigates away
    /// for those.
    /// </summary>
    private RenderFragment<string> LogInFailedBox() => _ => builder =>
    {
        if (!this.IsTryReset && !this.IsTryError)
        {
            // ActionBox returns a fragment, which is invoked at once to write into the current
            // builder.
            this.ActionBox(Resources.Messages.LogInError.Value, true)(builder);
        }
    };

    private RenderFragment<string> LogOutFailedBox() => _ =>
        this.ActionBox(Resources.Messages.LogOutError.Value, true);

    /// <summary>
    /// By the time this runs, the route action and the query may show a failure, so the message is
    /// read again from the new location or its history state.
    /// </summary>
    private void OnLocationChanged(object? sender, LocationChangedEventArgs e)
    {            
        var identityConfiguration =
            this.Configuration.GetSection(typeof(IdentityConfiguration).Name).Get<IdentityConfiguration>();
        _ = this.Navigation.TryGetQueryValue<string>("message", out this.message);
        this.message ??= e.HistoryEntryState;

        if (this.IsTrySignUp)
        {
            // The message is split on the QUOTE character, so index 1 is the text inside the first
            // pair of quotes. With RemoveEmptyEntries, a message that starts with a quote loses
            // the empty first piece, and index 1 is then the text after the closing quote.
            var errorMessages = this.message.Split(Core.CharacterSet.QUOTE.Value,
                StringSplitOptions.RemoveEmptyEntries);

            if (errorMessages.Length > 1)
            {
                // The quoted target may arrive URL-encoded and is decoded before the host check.
                var target = System.Net.WebUtility.UrlDecode(errorMessages[1].Trim());

                // Only targets whose host matches a known one are followed.
                if (this.IsKnownTarget(target, identityConfiguration))
                {
                    this.Navigation.NavigateTo(target);
                }
            }
        }
        else if (this.IsTryReset && RemoteAuthenticationActions.IsAction("login-failed", this.Action))
        {
            // The message is read line by line to find a line that starts with login_hint.
            var messages = this.message.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            var hint = string.Empty;

            if (messages.Any())
            {
                hint = messages.FirstOrDefault(v =>
                        v.StartsWith("login_hint", StringComparison.InvariantCultureIgnoreCase)) ??
                       string.Empty;

                if (!string.IsNullOrWhiteSpace(hint))
                {
                    // Rewrites login_hint followed by COLON and SPACE into login_hint followed by
                    // EQUAL, prefixed with AMPERSAND, so the line can be appended as a query
                    // parameter to the reset URI.
                    hint = Core.CharacterSet.AMPERSAND.Value +
                           hint.Replace(
                               $"login_hint{Core.CharacterSet.COLON.Value}{Core.CharacterSet.SPACE.Value}",
                               $"login_hint{Core.CharacterSet.EQUAL.Value}");
                }
            }

            ((IJSInProcessRuntime)this.JsRuntime).InvokeVoid("sessionStorage.setItem", identityConfiguration.ResetAction, identityConfiguration.UriState);
            // The setItem call above stores UriState under the ResetAction key. When the browser
            // returns on the reset route, OnInitialized compares it with the returned state.
            this.Navigation.NavigateTo(identityConfiguration.AuthorityResetUri(this.Navigation.BaseUri) +
                                       hint);
        }
        else if (this.IsTryError && RemoteAuthenticationActions.IsAction("login-failed", this.Action))
        {
            //if we get an error telling us to try again, just go to home, and it should take us through this page in the correct order to reauthenticate (would come back here with no error)
            this.Navigation.NavigateTo(identityConfiguration.RedirectUri);
        }

        // Re-renders so that the failure fragments see the updated message and flags.
        this.StateHasChanged();
    }

    /// <summary>
    /// Relative targets are resolved against BaseUri, so a path such as /home takes the app's own
    /// authority and passes. Absolute targets must use http or https and match the authority (host
    /// and port) of the base URI, the reset URI or the redirect URI.
    /// </summary>
    private bool IsKnownTarget(string target, IdentityConfiguration configuration)
    {
        var baseUri = new Uri(this.Navigation.BaseUri);

        if (!Uri.TryCreate(baseUri, target, out var uri) ||
            (uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp))
        {
            return false;
        }

        return new[]
            {
                this.Navigation.BaseUri,
                $"{configuration.AuthorityResetUri(this.Navigation.BaseUri)}",
                $"{configuration.RedirectUri}"
            }
            .Any(v => Uri.TryCreate(baseUri, v, out var known) &&
                      string.Equals(known.Authority, uri.Authority, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// A null message yields false for this and the other code checks.
    /// </summary>
    private bool IsTrySignUp => this.message?.Contains("AADB2C90047") ?? false;

    private bool IsTryReset => this.message?.Contains("AADB2C90118") ?? false;

    private bool IsTryError => (this.message?.Contains("AADB2C90037") ?? false) ||
                               (this.message?.Contains("AADB2C90091") ?? false);
    #endregion

    #region FIELDS

    /// <summary>
    /// Starts empty but can become null after a TryGetQueryValue call until the history-state
    /// fallback runs.
    /// </summary>
    private string message = string.Empty;
    /// <summary>
    /// Set only in OnInitialized; it picks the branch in BuildRenderTree.
    /// </summary>
    private bool isReset;
    /// <summary>
    /// True when the stored state is missing or does not match, or when an error other than
    /// access_denied came back.
    /// </summary>
    private bool isResetFailed;
    #endregion
}
