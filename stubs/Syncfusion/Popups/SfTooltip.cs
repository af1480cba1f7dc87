// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// SfTooltip wraps its target; TooltipTemplates shows the content in a popup inside the same
// wrapper, so the pointer can move from the target into the popup without closing it. A popup
// beside its target is fixed at the wrapper's edge, so a clipping grid cell does not hide it.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using static System.FormattableString;

namespace Syncfusion.Blazor.Popups;

public enum Position { BottomCenter, RightCenter, LeftCenter }

public class SfTooltip : ComponentBase, IDisposable
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public double CloseDelay { get; set; }
    [Parameter] public string? CssClass { get; set; }
    [Parameter] public bool IsSticky { get; set; }
    [Parameter] public double OffsetX { get; set; }
    [Parameter] public double OffsetY { get; set; }
    [Parameter] public double OpenDelay { get; set; }
    /// <summary>"Click" or "Hover" (the default).</summary>
    [Parameter] public string? OpensOn { get; set; }
    [Parameter] public Position Position { get; set; }
    [Parameter] public bool ShowTipPointer { get; set; }

    internal bool IsOpen { get; private set; }
    CancellationTokenSource? pending;
    bool OnClick => OpensOn?.Contains("Click", StringComparison.OrdinalIgnoreCase) == true;

    public Task CloseAsync()
    {
        pending?.Cancel();
        IsOpen = false;
        return InvokeAsync(StateHasChanged);
    }

    /// <summary>Opens or closes after the delay, unless another change comes first.</summary>
    async Task Change(bool open, double delay)
    {
        pending?.Cancel();
        var token = (pending = new CancellationTokenSource()).Token;
        try { await Task.Delay(TimeSpan.FromMilliseconds(Math.Max(0, delay)), token); }
        catch (TaskCanceledException) { return; }
        IsOpen = open;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", $"e-tooltip {CssClass}".Trim());
        builder.AddAttribute(2, "style", Position switch
        {
            Position.RightCenter => "display:inline-flex;align-items:center;justify-content:flex-end",
            Position.LeftCenter => "display:inline-flex;align-items:center",
            _ => "position:relative;display:inline-block"
        });
        if (OnClick)
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Change(!IsOpen, 0)));
        else
        {
            builder.AddAttribute(4, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, () => Change(true, OpenDelay)));
            if (!IsSticky)
                builder.AddAttribute(5, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, () => Change(false, CloseDelay)));
        }
        builder.OpenComponent<CascadingValue<SfTooltip>>(6);
        builder.AddComponentParameter(7, "Value", this);
        builder.AddComponentParameter(8, "IsFixed", true);
        builder.AddComponentParameter(9, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
    }

    internal string PopupStyle() => "z-index:1000;width:max-content;max-width:90vw;white-space:normal;background:#fff;border:1px solid #ccc;box-shadow:0 2px 8px rgba(0,0,0,.2);" + Position switch
    {
        // Fixed with no offsets: placed where the wrapper's flex alignment puts it, then moved out.
        Position.RightCenter => Invariant($"position:fixed;max-width:32rem;transform:translate(calc(100% + {OffsetX}px),{OffsetY}px)"),
        Position.LeftCenter => Invariant($"position:fixed;max-width:32rem;transform:translate(calc(-100% + {OffsetX}px),{OffsetY}px)"),
        // Margins rather than a transform, which would pin the fixed toasts of the content inside the popup.
        _ => Invariant($"position:absolute;top:100%;left:50%;margin-left:{OffsetX}px;margin-top:{OffsetY}px")
    };

    public void Dispose() => pending?.Cancel();
}

/// <summary>Shows its content as the popup of the tooltip around it while that is open.</summary>
public class TooltipTemplates : ComponentBase
{
    [CascadingParameter] SfTooltip? Tooltip { get; set; }
    [Parameter] public RenderFragment? Content { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Tooltip?.IsOpen != true)
            return;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-tooltip-wrap e-popup e-popup-open");
        builder.AddAttribute(2, "style", Tooltip.PopupStyle());
        // Clicks inside the popup must not reach the target's toggle.
        builder.AddEventStopPropagationAttribute(3, "onclick", true);
        if (Tooltip.IsSticky)
        {
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "type", "button");
            builder.AddAttribute(6, "class", "e-tooltip-close e-btn e-flat");
            builder.AddAttribute(7, "style", "float:right");
            builder.AddAttribute(8, "title", "Close");
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Tooltip.CloseAsync));
            builder.AddContent(10, "×");
            builder.CloseElement();
        }
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "e-tip-content");
        builder.AddContent(13, Content);
        builder.CloseElement();
        builder.CloseElement();
    }
}
