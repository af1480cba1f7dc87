/*
 * Sign-up page built by hand in BuildRenderTree. On initialization it reads the invitation's
 * company and e-mail from the query string into one ContactRequest and wraps it in an EditContext
 * that both form variants share. Boolean flags pick which message box renders. With a known
 * invitation, confirming validates the form and creates the contact through the token service,
 * then writes a session storage entry and navigates to the identity authority's reset page; if no
 * contact is created, it shows a failure message instead. With an unknown invitation, a captcha
 * must succeed before confirming, and confirming asks the token service to postpone the contact
 * for approval.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Inputs;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Services.Insight;
using DraveRa.Core.Views.Inputs.ReCaptcha.Google;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

namespace DraveRa.Insight.Wasm.Pages;

[AllowAnonymous]
[Authorize]
[Layout(typeof(Shared.Layouts.RootLayout))]
[Route("/signup")]
public class SignUp
   : ComponentBase
{
    /// <summary>
    /// The single model behind every field in both views. The EditContext wraps this exact
    /// instance, and both handlers read from it.
    /// </summary>
    private readonly ContactRequest contact
        = new();

    /// <summary>
    /// Stays null until OnInitialized runs. The handlers use a null-conditional Validate call, so
    /// with a null context they do nothing.
    /// </summary>
    private EditContext? context;

    /// <summary>
    /// The injected services are nullable and dereferenced with the null-forgiving operator, so the
    /// code relies on injection having filled them before OnInitialized.
    /// </summary>
    [Inject]
    private IConfiguration? Configuration { get; set; }

    [Inject]
    private NavigationManager? Navigation { get; set; }

    [Inject]
    private ITokenService? TokenService { get; set; }

    [Inject]
    private IJSRuntime? JsRuntime { get; set; }

    [Parameter]
    public bool IsProcessing { get; set; }

    [Parameter]
    public bool IsSucceeded { get; set; }

    [Parameter]
    public bool IsFailed { get; set; }

    [Parameter]
    public bool IsInvalid { get; set; }

    [Parameter]
    public bool IsPostponed { get; set; }

    /// <summary>
    /// Only the captcha callbacks change this. It gates the confirm button in the
    /// unknown-invitation view.
    /// </summary>
    [Parameter]
    public bool HasVerified { get; set; }

    protected override void OnInitialized()
    {
        Navigation!
            .TryGetQueryValue("cmp", out string? cmp);

        Navigation!
            .TryGetQueryValue("em", out string? em);

        // Both values must be present and non-blank. For example, cmp=Acme with an empty em makes
        // the invitation invalid.
        IsInvalid = string.IsNullOrWhiteSpace(cmp)
                    || string.IsNullOrWhiteSpace(em);

        // The raw query values are copied even when invalid, so the unknown-invitation form shows
        // whatever was supplied, possibly null.
        contact.CompanyName = cmp;
        contact.EmailAddress = em;
        contact.IsApproved = !IsInvalid;
        // For a known invitation the referrer is the trimmed company. With cmp of " Acme ",
        // ReferencedBy becomes "Acme" while CompanyName keeps the spaces. The cmp! is sound
        // because IsInvalid being false means cmp is non-blank.
        contact.ReferencedBy = IsInvalid ? string.Empty : cmp!.Trim();

        // Built after the model is filled. Validation rules take effect through the
        // DataAnnotationsValidator rendered inside each EditForm.
        context = new EditContext(contact);
    }

    private void OnCaptchaSucceeded()
    {
        HasVerified = true;

        // A re-render is needed so IsActionDisabled picks up the new flag.
        StateHasChanged();
    }

    private void OnCaptchaFailed()
    {
        // Used for both expiry and error, so an expired captcha disables confirming again.
        HasVerified = false;

        StateHasChanged();
    }

    private async Task OnSignUpPostponed()
    {
        // Token and data come from the query string, not the form. The form only has to validate.
        if (context?.Validate() == true)
        {
            Navigation!
                .TryGetQueryValue("token", out string? token);

            Navigation!
                .TryGetQueryValue("data", out string? data);

            // Each field is trimmed through null-forgiving operators, so these four fields must be
            // non-null by now.
            if (!string.IsNullOrWhiteSpace(token) && !string.IsNullOrWhiteSpace(data))
                await TokenService!.PostponeContact(token, contact!.FirstName!.Trim(), contact!.LastName!.Trim(), contact!.CompanyName!.Trim(), contact.ReferencedBy!.Trim(), data);

            // Set outside the token check, so the approval message appears once validation passes,
            // whether or not the request was sent.
            IsPostponed = true;

            StateHasChanged();
        }
    }

    private async Task OnSignUpStarted()
    {
        if (context?.Validate() == true)
        {
            Navigation!
                .TryGetQueryValue("token", out string? token);

            Navigation!
                .TryGetQueryValue("data", out string? data);

            if (!string.IsNullOrWhiteSpace(token) && !string.IsNullOrWhiteSpace(data))
            {
                // Shown before the await so the progress message is visible while the request
                // runs.
                IsProcessing = true;

                StateHasChanged();

                // create the contact.

                if (!string.IsNullOrWhiteSpace(await TokenService!.CreateContact(token, contact!.FirstName!.Trim(), contact!.LastName!.Trim(), data)))
                {
                    // section for IdentityConfiguration
                    IdentityConfiguration identityConfiguration = Configuration!.GetSection(typeof(IdentityConfiguration).Name).Get<IdentityConfiguration>();

                    // navigate to the new password
                    ((IJSInProcessRuntime)JsRuntime!).InvokeVoid("sessionStorage.setItem", identityConfiguration.ResetAction, identityConfiguration.UriState);
                    // The synchronous cast to IJSInProcessRuntime works only in WebAssembly. The
                    // storage entry is written before navigation starts.
                    Navigation!.NavigateTo(identityConfiguration.AuthorityResetUri(Navigation!.BaseUri), false);

                    // Returning keeps IsProcessing set, so the progress box stays until navigation
                    // replaces the page.
                    return;
                }
            }

            // Reached when no contact was created: the invitation's token or data is missing, or
            // the request gave nothing back.
            IsProcessing = false;
            IsFailed = true;

            StateHasChanged();
        }
    }

    private static string GetDisplayName(string columnName)
    {
        // Looks the property up by name on ContactRequest. A misspelled name or a missing Display
        // attribute yields an empty placeholder.
        PropertyInfo? prop = typeof(ContactRequest).GetProperty(columnName);

        DisplayAttribute? attribute = prop?.GetCustomAttribute<DisplayAttribute>();

        return attribute?.Name ?? string.Empty;
    }

    /// <summary>
    /// The checks run in a fixed order: processing, then succeeded, then failed, then postponed,
    /// then unknown invitation. Only the first matching state renders, so the flags need no mutual
    /// reset.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (IsProcessing)
        {
            // Each branch uses its own sequence numbers, so switching views gives the diff a
            // different frame instead of reusing the previous message box.
            builder.OpenComponent<Shared.MessageBox>(0);
            builder.AddAttribute(1, "IsProgressShown", true);
            builder.AddAttribute(2, "Text", Resources.Messages.SignUpProcess.Value);
            builder.CloseComponent();

            return;
        }

        if (IsSucceeded)
        {
            builder.OpenComponent<Shared.MessageBox>(3);
            builder.AddAttribute(4, "IsActionShown", true);
            builder.AddAttribute(5, "Text", Resources.Messages.SignUpSuccess.Value);
            builder.CloseComponent();

            return;
        }

        if (IsFailed)
        {
            builder.OpenComponent<Shared.MessageBox>(58);
            builder.AddAttribute(59, "IsActionShown", true);
            builder.AddAttribute(60, "Text", Resources.Messages.SignUpNoDomain.Value);
            builder.CloseComponent();

            return;
        }

        if (IsPostponed)
        {
            builder.OpenComponent<Shared.MessageBox>(6);
            builder.AddAttribute(7, "IsActionShown", true);
            builder.AddAttribute(8, "Text", Resources.Messages.SignUpApproval.Value);
            builder.CloseComponent();

            return;
        }

        if (IsInvalid)
        {
            // unknown invitation: ask for approval behind a captcha
            builder.OpenComponent<Shared.MessageBox>(9);
            builder.AddAttribute(10, "IsActionShown", true);
            builder.AddAttribute(11, "IsCancelShown", true);
            // Stays disabled until the captcha reports success.
            builder.AddAttribute(12, "IsActionDisabled", !HasVerified);
            builder.AddAttribute(13, "ActionLabel", Resources.Labels.HeaderConfirm.Value);
            // The message box passes a string, which this parameterless handler ignores.
            builder.AddAttribute(14, "ActionClicked", EventCallback.Factory.Create<string>(this, new Func<Task>(OnSignUpPostponed)));
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(16, "div");

                content.OpenElement(17, "p");
                content.AddContent(18, Resources.Labels.SignUpUnknownHeader.Value);
                content.CloseElement();

                content.OpenComponent<EditForm>(19);
                // The form gets the shared EditContext rather than a Model, so Validate in the
                // handlers sees the same field state.
                content.AddAttribute(20, "EditContext", context);
                // The EditContext argument is discarded; fields bind directly to contact.
                content.AddAttribute(21, "ChildContent", (RenderFragment<EditContext>)(_ => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(22);
                    form.CloseComponent();

                    BuildField(form, 23, "FirstName", true, contact.FirstName, value => contact.FirstName = value, () => contact.FirstName);
                    BuildField(form, 24, "LastName", true, contact.LastName, value => contact.LastName = value, () => contact.LastName);
                    // E-mail is read-only in both views, since it comes from the invitation.
                    BuildField(form, 25, "EmailAddress", false, contact.EmailAddress, value => contact.EmailAddress = value, () => contact.EmailAddress);
                    BuildField(form, 26, "CompanyName", true, contact.CompanyName, value => contact.CompanyName = value, () => contact.CompanyName);
                    // Only this view shows ReferencedBy, which starts empty for an unknown
                    // invitation.
                    BuildField(form, 27, "ReferencedBy", true, contact.ReferencedBy, value => contact.ReferencedBy = value, () => contact.ReferencedBy);
                }));
                content.CloseComponent();

                content.OpenElement(28, "p");
                content.OpenElement(29, "span");
                content.AddAttribute(30, "class", "highlight");
                content.AddContent(31, Resources.Labels.SignUpConfirm.Value);
                content.CloseElement();
                content.CloseElement();

                content.OpenComponent<Shared.Recaptcha>(32);
                content.AddAttribute(33, "Id", "captcha");
                // Each callback wraps a parameterless Action, so the event arguments are dropped.
                content.AddAttribute(34, "SuccessCallback", EventCallback.Factory.Create<SuccessEventArgs>(this, new Action(OnCaptchaSucceeded)));
                content.AddAttribute(35, "ExpiredCallback", EventCallback.Factory.Create<FailureEventArgs>(this, new Action(OnCaptchaFailed)));
                content.AddAttribute(36, "ErrorCallback", EventCallback.Factory.Create<FailureEventArgs>(this, new Action(OnCaptchaFailed)));
                content.CloseComponent();

                content.CloseElement();
            }));
            builder.CloseComponent();

            return;
        }

        // known invitation: confirm the contact
        builder.OpenComponent<Shared.MessageBox>(37);
        builder.AddAttribute(38, "IsActionShown", true);
        builder.AddAttribute(39, "IsCancelShown", true);
        builder.AddAttribute(40, "ActionLabel", Resources.Labels.HeaderConfirm.Value);
        // Confirming here creates the contact instead of postponing it.
        builder.AddAttribute(41, "ActionClicked", EventCallback.Factory.Create<string>(this, new Func<Task>(OnSignUpStarted)));
        builder.AddAttribute(42, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(43, "div");

            content.OpenElement(44, "p");
            content.AddContent(45, Resources.Labels.SignUpKnownHeader.Value);
            content.CloseElement();

            content.OpenComponent<EditForm>(46);
            content.AddAttribute(47, "EditContext", context);
            content.AddAttribute(48, "ChildContent", (RenderFragment<EditContext>)(_ => form =>
            {
                form.OpenComponent<DataAnnotationsValidator>(49);
                form.CloseComponent();

                BuildField(form, 50, "FirstName", true, contact.FirstName, value => contact.FirstName = value, () => contact.FirstName);
                BuildField(form, 51, "LastName", true, contact.LastName, value => contact.LastName = value, () => contact.LastName);
                BuildField(form, 52, "EmailAddress", false, contact.EmailAddress, value => contact.EmailAddress = value, () => contact.EmailAddress);
                // The company is locked here because the invitation supplied it. ReferencedBy is
                // not shown and keeps the value set in OnInitialized.
                BuildField(form, 53, "CompanyName", false, contact.CompanyName, value => contact.CompanyName = value, () => contact.CompanyName);
            }));
            content.CloseComponent();

            content.OpenElement(54, "p");
            content.OpenElement(55, "span");
            content.AddAttribute(56, "class", "highlight");
            content.AddContent(57, Resources.Labels.SignUpConfirm.Value);
            content.CloseElement();
            content.CloseElement();

            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void BuildField(RenderTreeBuilder builder, int sequence, string columnName, bool isEnabled, string? value, Action<string?> valueChanged, Expression<Func<string?>> valueExpression)
    {
        // The region scopes sequence numbers, so every field can reuse 0 to 9 internally while the
        // caller's number tells the fields apart.
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-group");

        builder.OpenComponent<SfTextBox>(2);
        builder.AddAttribute(3, "Placeholder", GetDisplayName(columnName));

        // Enabled is only written when disabling, leaving the text box default otherwise.
        if (!isEnabled)
            builder.AddAttribute(4, "Enabled", false);

        builder.AddAttribute(5, "Value", value);
        // The setter lambda writes the typed value back into contact. Using this as receiver
        // re-renders the page afterward.
        builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string?>(this, valueChanged));
        // The expression identifies the model property to the EditContext. The ValidationMessage
        // below reuses it so its messages match this field.
        builder.AddAttribute(7, "ValueExpression", valueExpression);
        builder.CloseComponent();

        builder.OpenComponent<ValidationMessage<string>>(8);
        builder.AddAttribute(9, "For", valueExpression);
        builder.CloseComponent();

        builder.CloseElement();

        builder.CloseRegion();
    }
}
