// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// SfButton is a <button> with the e-btn classes, an optional icon, and both HtmlAttributes and
// any other attributes (such as "onclick") passed on to it.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Buttons;

public class SfButton : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public string? CssClass { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public Dictionary<string, object>? HtmlAttributes { get; set; }
    [Parameter] public string? IconCss { get; set; }
    [Parameter] public bool IsPrimary { get; set; }
    [Parameter] public bool IsToggle { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

    /// <summary>Attributes given by name that are no parameter, kept apart from HtmlAttributes.</summary>
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

    bool active;

    async Task Click(MouseEventArgs args)
    {
        if (IsToggle)
            active = !active;
        await OnClick.InvokeAsync(args);
        switch (Attributes?.GetValueOrDefault("onclick"))
        {
            case EventCallback<MouseEventArgs> callback: await callback.InvokeAsync(args); break;
            case EventCallback callback: await callback.InvokeAsync(args); break;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var classes = $"e-btn {CssClass}{(IsPrimary ? " e-primary" : "")}{(active ? " e-active" : "")} {HtmlAttributes?.GetValueOrDefault("class")} {Attributes?.GetValueOrDefault("class")}";
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddMultipleAttributes(2, HtmlAttributes);
        builder.AddMultipleAttributes(3, Attributes);
        builder.AddAttribute(4, "class", string.Join(" ", classes.Split(' ', StringSplitOptions.RemoveEmptyEntries)));
        builder.AddAttribute(5, "disabled", Disabled);
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Click));
        if (!string.IsNullOrEmpty(IconCss))
        {
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", $"e-btn-icon {IconCss}{(ChildContent is null ? "" : " e-icon-left")}");
            builder.CloseElement();
        }
        builder.AddContent(9, ChildContent);
        builder.CloseElement();
    }
}
