// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// SfSidebar is a side panel: Width wide when open, DockSize wide (or hidden) when closed.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Navigations;

public enum SidebarPosition { Left }
public enum SidebarType { Slide }

public class SfSidebar : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public string? DockSize { get; set; }
    [Parameter] public bool EnableDock { get; set; }
    [Parameter] public bool EnableGestures { get; set; }
    [Parameter] public bool EnablePersistence { get; set; }
    [Parameter] public Dictionary<string, object>? HtmlAttributes { get; set; }
    [Parameter] public string? ID { get; set; }
    /// <summary>Set by the page; the sidebar never opens or closes itself, so IsOpenChanged is not raised.</summary>
    [Parameter] public bool IsOpen { get; set; }
    [Parameter] public EventCallback<bool> IsOpenChanged { get; set; }
    [Parameter] public SidebarPosition Position { get; set; }
    [Parameter] public SidebarType Type { get; set; }
    [Parameter] public string? Width { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var width = IsOpen ? Width ?? "auto" : EnableDock ? DockSize ?? "auto" : "0";
        builder.OpenElement(0, "aside");
        builder.AddMultipleAttributes(1, HtmlAttributes);
        builder.AddAttribute(2, "id", ID);
        builder.AddAttribute(3, "class", $"e-sidebar e-{Position.ToString().ToLowerInvariant()} e-{Type.ToString().ToLowerInvariant()}-mode {(IsOpen ? "e-open" : "e-close")}{(EnableDock ? " e-dock" : "")} {HtmlAttributes?.GetValueOrDefault("class")}".Trim());
        builder.AddAttribute(4, "style", $"width:{width};flex-shrink:0;overflow:hidden;transition:width .2s;{HtmlAttributes?.GetValueOrDefault("style")}");
        builder.AddContent(5, ChildContent);
        builder.CloseElement();
    }
}
