using System.ComponentModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using DraveRa.Core.Views.Inputs.ReCaptcha.Google;

namespace DraveRa.Insight.Wasm.Shared;

[Authorize]
public class Recaptcha : ComponentBase, IDisposable
{
    #region Properties

    [Inject]
    internal IOptions<Configuration> Configuration { get; set; } = default!;

    /// <summary>
    /// Gets or sets the JS runtime.
    /// </summary>
    [Inject]
    public IJSRuntime JsRuntime { get; set; } = default!;

    /// <summary>
    /// Gets or sets Identifier for component
    /// </summary>
    [Parameter] public string? Id { get; set; }

    /// <summary>
    /// Gets or sets callback for reCAPTCHA successful verification
    /// </summary>
    [Parameter]
    [EditorRequired]
    public EventCallback<SuccessEventArgs> SuccessCallback { get; set; }

    /// <summary>
    /// Gets or sets callback for reCAPTCHA verification that has expired
    /// </summary>
    [Parameter]
    [EditorRequired]
    public EventCallback<FailureEventArgs> ExpiredCallback { get; set; }

    /// <summary>
    /// Gets or sets callback for any type of reCAPTCHA server side error
    /// </summary>
    [Parameter]
    [EditorRequired]
    public EventCallback<FailureEventArgs> ErrorCallback { get; set; }

    /// <summary>
    /// Gets or sets callback to handle verifying challenge response
    /// </summary>
    [Parameter]
    public Func<ValidationRequest, Task<ValidationResult>>? ValidationHandler { get; set; }

    /// <summary>
    /// Gets or sets callback for reCAPTCHA error validation
    /// </summary>
    [Parameter]
    public EventCallback<ValidationErrorEventArgs> ValidationError { get; set; }

    #endregion

    #region Events

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs only on the first render, once the div carrying Id is in the DOM, so the widget is
        // created a single time.
        if (firstRender)
        {
            // The object reference lets the script call back OnSuccess, OnExpired and OnError; it is
            // kept so that Dispose can release it.
            reference = DotNetObjectReference.Create(this);
            await JsRuntime.InvokeVoidAsync("WasmUiHelper.renderRecaptcha", Id,  Configuration.Value.SiteKey, reference);
        }
    }

    public void Dispose() => reference?.Dispose();

    /// <summary>
    /// JS interop method for reCAPTCHA successful verification
    /// </summary>
    [JSInvokable("OnSuccess")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual async Task OnSuccess(string response)
    {
        // Callbacks the parent did not bind are skipped silently.
        if (SuccessCallback.HasDelegate)
        {
            await SuccessCallback.InvokeAsync(new SuccessEventArgs(response));
        }
    }

    /// <summary>
    /// JS interop method for reCAPTCHA verification expiration
    /// </summary>
    [JSInvokable("OnExpired")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual async Task OnExpired()
    {
        StateHasChanged();
        if (ExpiredCallback.HasDelegate)
        {
            // The callback always gets this fixed text.
            await ExpiredCallback.InvokeAsync(new FailureEventArgs("Verification challenge expired. Please check again."));
        }
    }

    /// <summary>
    /// JS interop method for reCAPTCHA errors
    /// </summary>
    [JSInvokable("OnError")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual async Task OnError(string message)
    {
        StateHasChanged();
        if (ErrorCallback.HasDelegate)
        {
            // The message from JS is not passed on; the callback always gets this fixed text.
            await ErrorCallback.InvokeAsync(new FailureEventArgs("Verification challenge failed. Please retry."));
        }
    }

    #endregion

    #region Fields

    private DotNetObjectReference<Recaptcha>? reference;

    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // An empty element whose id must match the one given to renderRecaptcha. It has no
        // children, so the content filled in by the script is left alone on re-render.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", Id);
        builder.CloseElement();
    }

    #endregion
}
