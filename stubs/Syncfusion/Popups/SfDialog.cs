// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// SfDialog is a centred box over an optional modal overlay; its tags render the header, the
// content and the footer buttons in place.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Popups;

/// <summary>
/// The dialog's state is the shown flag alone. A changed Visible, ShowAsync, HideAsync and the
/// close icon set it, and Closed is raised only from HideAsync, through the DialogEvents child that
/// registered itself on the dialog.
/// </summary>
public class CloseEventArgs { }

public class SfDialog : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public bool IsModal { get; set; }
    [Parameter] public bool ShowCloseIcon { get; set; }
    /// <summary>Applied when its value changes; ShowAsync and HideAsync change the state in between.</summary>
    [Parameter] public bool Visible { get; set; }
    [Parameter] public string? Width { get; set; }

    internal DialogEvents? Events { get; set; }
    bool shown;
    bool? lastVisible;

    protected override void OnParametersSet()
    {
        if (lastVisible != Visible)
            shown = (lastVisible = Visible).Value;
    }

    public Task ShowAsync()
    {
        shown = true;
        return InvokeAsync(StateHasChanged);
    }

    public async Task HideAsync()
    {
        if (!shown)
            return;
        shown = false;
        await InvokeAsync(StateHasChanged);
        await (Events?.Closed.InvokeAsync(new CloseEventArgs()) ?? Task.CompletedTask);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // No key handler is attached, so Escape does not close the dialog here, whereas a
        // Syncfusion dialog closes on Escape by default.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-dlg-container" + (IsModal ? " e-dlg-modal" : ""));
        builder.AddAttribute(2, "style", $"display:{(shown ? "flex" : "none")};position:fixed;inset:0;z-index:1000;align-items:center;justify-content:center;"
            + (IsModal ? "background:rgba(0,0,0,.4)" : "pointer-events:none"));
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "e-dialog e-popup");
        builder.AddAttribute(5, "role", "dialog");
        builder.AddAttribute(6, "style", $"width:{Width ?? "auto"};max-width:100%;background:#fff;pointer-events:auto;box-shadow:0 4px 16px rgba(0,0,0,.3)");
        builder.OpenComponent<CascadingValue<SfDialog>>(7);
        builder.AddComponentParameter(8, "Value", this);
        builder.AddComponentParameter(9, "IsFixed", true);
        builder.AddComponentParameter(10, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }
}

public class DialogEvents : ComponentBase
{
    [CascadingParameter] SfDialog? Dialog { get; set; }
    [Parameter] public EventCallback<CloseEventArgs> Closed { get; set; }

    protected override void OnInitialized()
    {
        if (Dialog != null)
            Dialog.Events = this;
    }
}

/// <summary>Renders the header (with the close icon when asked) and the content where it stands.</summary>
public class DialogTemplates : ComponentBase
{
    [CascadingParameter] SfDialog? Dialog { get; set; }
    [Parameter] public RenderFragment? Content { get; set; }
    [Parameter] public RenderFragment? Header { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The header and its close icon are drawn only by this tag, so a dialog without
        // DialogTemplates shows no close icon even with ShowCloseIcon set; Syncfusion draws the
        // icon in the dialog's own header.
        if (Header != null || Dialog?.ShowCloseIcon == true)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-dlg-header-content");
            builder.AddAttribute(2, "style", "display:flex;align-items:center;padding:.75em 1em");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "e-dlg-header");
            builder.AddAttribute(5, "style", "flex:1;font-weight:600");
            builder.AddContent(6, Header);
            builder.CloseElement();
            if (Dialog?.ShowCloseIcon == true)
            {
                builder.OpenElement(7, "button");
                builder.AddAttribute(8, "type", "button");
                builder.AddAttribute(9, "class", "e-dlg-closeicon-btn e-btn e-flat");
                builder.AddAttribute(10, "title", "Close");
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Dialog.HideAsync));
                builder.AddContent(12, "×");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "e-dlg-content");
        builder.AddAttribute(15, "style", "padding:.75em 1em");
        builder.AddContent(16, Content);
        builder.CloseElement();
    }
}

public class DialogButtons : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-footer-content");
        builder.AddAttribute(2, "style", "display:flex;justify-content:flex-end;gap:.5em;padding:.75em 1em");
        builder.AddContent(3, ChildContent);
        builder.CloseElement();
    }
}

public class DialogButton : ComponentBase
{
    [Parameter] public string? Content { get; set; }
    [Parameter] public string? CssClass { get; set; }
    [Parameter] public bool IsPrimary { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", string.Join(" ", new[] { "e-btn", CssClass, IsPrimary ? "e-primary" : null }.Where(c => !string.IsNullOrEmpty(c))));
        builder.AddAttribute(3, "onclick", OnClick);
        builder.AddContent(4, Content);
        builder.CloseElement();
    }
}
