// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// SfToast shows the toasts handed to ShowAsync in a fixed box at the position its ToastPosition
// tag gives, hides each after its Timeout (0 keeps it) or by HideAsync(key) or its close button.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Notifications;

/// <summary>
/// Toasts appear and leave at once, since the animation tags are accepted but not applied, and
/// ShowProgressBar is never read.
/// </summary>
public enum ToastEffect { SlideBottomIn, FadeZoomOut }

public class ToastModel
{
    public int Key { get; set; }
    public string? CssClass { get; set; }
    public string? Content { get; set; }
    public string? Icon { get; set; }
    public bool ShowCloseButton { get; set; }
    /// <summary>Milliseconds before the toast hides itself; 0 keeps it until hidden.</summary>
    public int Timeout { get; set; }
    public string? Width { get; set; }
}

public class SfToast : ComponentBase, IDisposable
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public bool NewestOnTop { get; set; }
    /// <summary>
    /// Taken but never read, so no progress bar is drawn, whereas Syncfusion shows a bar that
    /// counts down a toast's Timeout when this is true.
    /// </summary>
    [Parameter] public bool ShowProgressBar { get; set; }
    /// <summary>Accepted; the toasts are placed fixed on the page whatever the target.</summary>
    [Parameter] public string? Target { get; set; }

    internal ToastPosition? Place { get; set; }
    readonly List<ToastModel> toasts = new();
    readonly CancellationTokenSource disposed = new();

    public async Task ShowAsync(ToastModel toast)
    {
        if (NewestOnTop) toasts.Insert(0, toast); else toasts.Add(toast);
        await InvokeAsync(StateHasChanged);
        if (toast.Timeout > 0)
            _ = Expire(toast);
    }

    async Task Expire(ToastModel toast)
    {
        try { await Task.Delay(toast.Timeout, disposed.Token); }
        catch (TaskCanceledException) { return; }
        await InvokeAsync(() => Remove(toast));
    }

    public Task HideAsync(int key)
    {
        toasts.RemoveAll(t => t.Key == key);
        return InvokeAsync(StateHasChanged);
    }

    void Remove(ToastModel toast)
    {
        if (toasts.Remove(toast))
            StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<SfToast>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", ChildContent);
        builder.CloseComponent();

        var x = Place?.X?.ToLowerInvariant() ?? "right";
        var y = Place?.Y?.ToLowerInvariant() ?? "top";
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", $"e-toast-container e-toast-{y}-{x}");
        builder.AddAttribute(6, "style", "position:fixed;z-index:1100;display:flex;flex-direction:column;gap:8px;max-width:100%;"
            + (y == "bottom" ? "bottom:10px;" : "top:10px;")
            + x switch { "center" => "left:50%;transform:translateX(-50%)", "left" => "left:10px", _ => "right:10px" });
        foreach (var toast in toasts)
        {
            builder.OpenElement(7, "div");
            builder.SetKey(toast);
            builder.AddAttribute(8, "class", $"e-toast {toast.CssClass}".Trim());
            builder.AddAttribute(9, "role", "alert");
            builder.AddAttribute(10, "style", $"display:flex;align-items:center;gap:8px;padding:10px;background:#fff;box-shadow:0 2px 8px rgba(0,0,0,.3);max-width:100%;width:{toast.Width ?? "auto"}");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", $"e-toast-icon e-icons {toast.Icon}".Trim());
            builder.CloseElement();
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "e-toast-message e-toast-content");
            builder.AddAttribute(15, "style", "flex:1");
            builder.AddContent(16, toast.Content);
            builder.CloseElement();
            if (toast.ShowCloseButton)
            {
                builder.OpenElement(17, "button");
                builder.AddAttribute(18, "type", "button");
                builder.AddAttribute(19, "class", "e-toast-close-icon e-btn e-flat");
                builder.AddAttribute(20, "title", "Close");
                builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remove(toast)));
                builder.AddContent(22, "×");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    public void Dispose() => disposed.Cancel();
}

public class ToastPosition : ComponentBase
{
    [CascadingParameter] SfToast? Toast { get; set; }
    /// <summary>"Left", "Center" or "Right".</summary>
    [Parameter] public string? X { get; set; }
    /// <summary>"Top" or "Bottom".</summary>
    [Parameter] public string? Y { get; set; }

    protected override void OnParametersSet()
    {
        if (Toast != null)
            Toast.Place = this;
    }
}

public class ToastAnimationSettings : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

/// <summary>Accepted; the stand-in shows and hides toasts without animation.</summary>
public class ToastShowAnimationSettings : ComponentBase
{
    [Parameter] public ToastEffect Effect { get; set; }
}

/// <summary>Accepted; the stand-in shows and hides toasts without animation.</summary>
public class ToastHideAnimationSettings : ComponentBase
{
    [Parameter] public ToastEffect Effect { get; set; }
}
