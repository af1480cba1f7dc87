// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// SfToolbar is a flex row; each ToolbarItem renders its template in place, ordered into the
// left, centre and right groups by its Align.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Navigations;

public enum ItemType { Input }
public enum ItemAlign { Left, Center, Right }
public enum OverflowMode { Scrollable }

public class SfToolbar : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public string? CssClass { get; set; }
    [Parameter] public string? Height { get; set; }
    [Parameter] public OverflowMode OverflowMode { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", $"e-toolbar {CssClass}".Trim());
        builder.AddAttribute(2, "role", "toolbar");
        builder.AddAttribute(3, "style", $"display:flex;align-items:center;gap:4px;{(Height is null ? "" : $"height:{Height};")}");
        builder.AddContent(4, ChildContent);
        // Spacers between the left (order 0), centre (2) and right (4) items.
        builder.AddMarkupContent(5, "<div class=\"e-toolbar-spacer\" style=\"order:1;flex:1\"></div><div class=\"e-toolbar-spacer\" style=\"order:3;flex:1\"></div>");
        builder.CloseElement();
    }
}

public class ToolbarItems : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

public class ToolbarItem : ComponentBase
{
    [Parameter] public ItemAlign Align { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public RenderFragment? Template { get; set; }
    [Parameter] public ItemType Type { get; set; }
    [Parameter] public bool Visible { get; set; } = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!Visible)
            return;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", $"e-toolbar-item e-template e-{Align.ToString().ToLowerInvariant()}{(Disabled ? " e-overlay" : "")}");
        builder.AddAttribute(2, "style", $"order:{(int)Align * 2};flex-shrink:0;{(Disabled ? "opacity:.5" : "")}");
        builder.AddAttribute(3, "aria-disabled", Disabled ? "true" : null);
        builder.AddContent(4, Template);
        builder.CloseElement();
    }
}
