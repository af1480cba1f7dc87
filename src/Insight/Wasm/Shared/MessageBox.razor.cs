/*
 * Renders a centred card showing a status or error message, with an optional spinner and optional
 * action, cancel and sign-out buttons, in either a full-page layout or a smaller dashboard layout.
 * BuildRenderTree emits empty spans with the ids "actionText" and "noteText". OnAfterRenderAsync
 * then fills them after each render through the WasmUiHelper.updateContent script call, using
 * wording built from the parameters and the host configuration's support address. That order
 * matters: a span must already be in the DOM before the script can write into it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Cards;
using Syncfusion.Blazor.Spinner;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Utility;

namespace DraveRa.Insight.Wasm.Shared;

[Authorize]
public class MessageBox : ComponentBase
{
    #region Properties

    [Inject]
    IConfiguration Configuration { get; set; } = default!;

    [Inject]
    IJSRuntime JsRuntime { get; set; } = default!;

    [Inject]
    NavigationManager Navigation { get; set; } = default!;

    [Inject]
    SignOutSessionStateManager SignOutManager { get; set; } = default!;

    [Parameter]
    public string ActionLabel { get; set; } = Resources.Labels.HeaderHome.Value;

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public bool IsDashboardMode { get; set; }

    [Parameter]
    public bool IsActionShown { get; set; }

    [Parameter]
    public bool IsActionDisabled { get; set; }

    [Parameter]
    public bool IsCancelShown { get; set; }

    [Parameter]
    public bool IsLogoutShown { get; set; }

    [Parameter]
    public bool IsProgressShown { get; set; }

    [Parameter]
    public string Text { get; set; } = string.Empty;

    [Parameter]
    public string Message { get; set; } = string.Empty;

    [Parameter]
    public string Note { get; set; } = string.Empty;

    [Parameter]
    public string NoteTooltip { get; set; } = string.Empty;

    [Parameter]
    public EventCallback<string> ActionClicked { get; set; }

    #endregion

    #region Events

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Read on every render, not just the first, so the wording follows the current parameters.
        // The null-forgiving operator assumes a HostConfiguration section is bound.
        var config = Configuration.GetSection(typeof(HostConfiguration).Name).Get<HostConfiguration>()!;

        if (IsDashboardMode)
        {
            // Dashboard mode writes Text as it is, with no support sentence.
            await JsRuntime.InvokeVoidAsync("WasmUiHelper.updateContent", "actionText", Text);
        }
        else
        {
            // An error is any non-blank Message. It selects the error or the info contact
            // template, and that template is formatted with the support address. With no address
            // configured, the support sentence is empty.
            var hasError = !string.IsNullOrWhiteSpace(Message);
            var support = string.IsNullOrWhiteSpace(config.SupportAddress)
                ? string.Empty
                : string.Format(hasError ? Resources.Messages.ErrorContact.Value : Resources.Messages.InfoContact.Value, config.SupportAddress);

            if (hasError)
            {
                // When a button is shown, the retry wording names it: the sign-out label wins over
                // the action's label when both could apply. Otherwise only the support sentence is
                // shown.
                await JsRuntime.InvokeVoidAsync("WasmUiHelper.updateContent", "actionText",
                    IsActionShown || IsLogoutShown
                        ? string.Format(Resources.Messages.ErrorRetry.Value, IsLogoutShown ? Resources.Labels.HeaderLogout : ActionLabel, support)
                        : support);
            }
            else
            {
                // Without an error, the support sentence goes to Text's TryFormat rather than
                // being shown on its own.
                await JsRuntime.InvokeVoidAsync("WasmUiHelper.updateContent", "actionText", Text.TryFormat(support));
            }
        }

        // Uses the same test that decides whether the noteText placeholder is rendered, so the
        // write only happens when its target was emitted.
        if (!string.IsNullOrWhiteSpace(Note))
        {
            await JsRuntime.InvokeVoidAsync("WasmUiHelper.updateContent", "noteText", Note);
        }
    }

    /// <summary>
    /// A bound ActionClicked handler takes precedence. Without one, the action button behaves like
    /// cancel and navigates to the identity redirect URI.
    /// </summary>
    async Task OnActionStarted()
    {
        if (ActionClicked.HasDelegate)
        {
            // The handler is called without a string value.
            await ActionClicked.InvokeAsync();
        }
        else
        {
            OnRedirectHome();
        }
    }

    void OnRedirectHome()
    {
        // Shared by the action fallback and the cancel button. The null-forgiving operator assumes
        // an IdentityConfiguration section is bound.
        var config = Configuration.GetSection(typeof(IdentityConfiguration).Name).Get<IdentityConfiguration>()!;

        // Navigates client-side without forcing a reload and adds a history entry rather than
        // replacing the current one.
        Navigation.NavigateTo(config.RedirectUri, false, false);
    }

    async Task OnLogoutStarted()
    {
        // The sign-out state has to be recorded before moving to the logout route, because
        // Blazor's authentication handling there refuses a logout that was not started this way.
        await SignOutManager.SetSignOutState();
        Navigation.NavigateTo("authentication/logout", false, false);
    }

    #endregion

    #region Rendering

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diffing can match nodes between renders.
    /// Full-page mode fills the viewport height, while dashboard mode uses the smaller min-vh-75
    /// height.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container-fluid " + (IsDashboardMode ? "min-vh-75 page-content" : "min-vh-100 message-content norrelix-bg main-bg"));
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row " + (IsDashboardMode ? "min-vh-75" : "min-vh-100") + " justify-content-center align-items-center");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-xl-4 col-sm-6");
        builder.OpenComponent<SfCard>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(card =>
        {
            // The card image appears only on the full-page layout.
            if (!IsDashboardMode)
            {
                card.OpenComponent<CardImage>(8);
                card.CloseComponent();
            }

            card.OpenComponent<CardContent>(9);
            card.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(11, "div");
                content.AddAttribute(12, "class", "row");

                // The spinner takes a narrow column to the left of the text. Visible repeats
                // IsProgressShown because this branch is only reached when that flag is true.
                if (IsProgressShown)
                {
                    content.OpenElement(13, "div");
                    content.AddAttribute(14, "class", "col-2");
                    content.OpenComponent<SfSpinner>(15);
                    content.AddAttribute(16, "Size", "40");
                    content.AddAttribute(17, "CssClass", IsDashboardMode ? "e-spin-primary" : "e-spin-success");
                    content.AddAttribute(18, "Type", SpinnerType.Bootstrap);
                    content.AddAttribute(19, "Visible", IsProgressShown);
                    content.CloseComponent();
                    content.CloseElement();
                }

                content.OpenElement(20, "div");
                content.AddAttribute(21, "class", "col");

                // Caller-supplied content replaces both Message and Text entirely.
                if (ChildContent != null)
                {
                    content.AddContent(22, ChildContent);
                }
                else if (!string.IsNullOrWhiteSpace(Message))
                {
                    // Dashboard errors show the message upper-cased in an error-styled span,
                    // followed by Text.
                    if (IsDashboardMode)
                    {
                        content.OpenElement(23, "p");
                        content.OpenElement(24, "p");
                        content.OpenElement(25, "span");
                        content.AddAttribute(26, "class", "e-error");
                        content.AddContent(27, Message.ToUpper());
                        content.CloseElement();
                        content.CloseElement();
                        content.AddMarkupContent(28, " ");
                        content.AddContent(29, Text);
                        content.CloseElement();
                    }
                    else
                    {
                        // Full-page errors show Text, then the actionText placeholder that gets
                        // the retry or support wording, then the raw message.
                        content.OpenElement(30, "p");
                        content.AddContent(31, Text);
                        content.AddMarkupContent(32, "<span id=\"actionText\"></span> ");
                        content.OpenElement(33, "p");
                        content.AddContent(34, "Error message: ");
                        content.OpenElement(35, "span");
                        content.AddContent(36, Message);
                        content.CloseElement();
                        content.CloseElement();
                        content.CloseElement();
                    }
                }
                else
                {
                    // With no error, only the placeholder is rendered. Its wording comes from Text
                    // and the support sentence in OnAfterRenderAsync.
                    content.AddMarkupContent(37, "<p><span id=\"actionText\"></span></p>");
                }

                content.CloseElement();
                content.CloseElement();
            }));
            card.CloseComponent();

            card.OpenComponent<CardFooter>(39);
            card.AddAttribute(40, "ChildContent", (RenderFragment)(footer =>
            {
                footer.OpenComponent<CardFooterContent>(41);
                footer.AddAttribute(42, "ChildContent", (RenderFragment)(buttons =>
                {
                    // Buttons appear in this order: action, cancel, sign-out. Each one is
                    // independent of the others.
                    if (IsActionShown)
                    {
                        buttons.OpenComponent<SfButton>(43);
                        buttons.AddAttribute(44, "CssClass", "e-success");
                        buttons.AddAttribute(45, "Disabled", IsActionDisabled);
                        buttons.AddAttribute(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnActionStarted));
                        buttons.AddAttribute(47, "ChildContent", (RenderFragment)(label => label.AddContent(48, ActionLabel)));
                        buttons.CloseComponent();
                    }

                    if (IsCancelShown)
                    {
                        buttons.OpenComponent<SfButton>(49);
                        // Cancel is drawn as an outline whenever the action button is present,
                        // which leaves the action as the only filled button.
                        buttons.AddAttribute(50, "CssClass", "e-success" + (IsActionShown ? " e-outline" : string.Empty));
                        buttons.AddAttribute(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRedirectHome));
                        buttons.AddAttribute(52, "ChildContent", (RenderFragment)(label => label.AddContent(53, Resources.Labels.HeaderCancel)));
                        buttons.CloseComponent();
                    }

                    if (IsLogoutShown)
                    {
                        buttons.OpenComponent<SfButton>(54);
                        buttons.AddAttribute(55, "CssClass", "e-success" + (IsActionShown ? " e-outline" : string.Empty));
                        buttons.AddAttribute(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnLogoutStarted));
                        buttons.AddAttribute(57, "ChildContent", (RenderFragment)(label => label.AddContent(58, Resources.Labels.HeaderLogout)));
                        buttons.CloseComponent();
                    }
                }));
                footer.CloseComponent();
            }));
            card.CloseComponent();

            // The note is a script-filled placeholder placed after the footer, inside the card.
            if (!string.IsNullOrWhiteSpace(Note))
            {
                card.AddMarkupContent(59, "<div class=\"note\"><span id=\"noteText\"></span></div>");
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    #endregion
}
