// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// SfSpinner is a turning SVG arc, shown while Visible.
using System.Net;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Spinner;

/// <summary>
/// The same rotating arc is drawn whatever the Type; the Type only names a CSS class, whereas
/// Syncfusion draws a different spinner for each type.
/// </summary>
public enum SpinnerType { Bootstrap }

public class SfSpinner : ComponentBase
{
    [Parameter] public string? CssClass { get; set; }
    /// <summary>Width and height, e.g. "40".</summary>
    [Parameter] public string? Size { get; set; }
    [Parameter] public SpinnerType Type { get; set; }
    [Parameter] public bool Visible { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var size = WebUtility.HtmlEncode(Size ?? "40");
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", $"e-spinner-pane {CssClass} {(Visible ? "e-spin-show" : "e-spin-hide")}");
        builder.AddAttribute(2, "style", Visible ? "display:inline-block" : "display:none");
        builder.AddMarkupContent(3, $"<svg class=\"e-spinner-inner e-spin-{Type.ToString().ToLowerInvariant()}\" width=\"{size}\" height=\"{size}\" viewBox=\"0 0 40 40\">"
            + "<circle cx=\"20\" cy=\"20\" r=\"16\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"4\" stroke-dasharray=\"75 30\">"
            + "<animateTransform attributeName=\"transform\" type=\"rotate\" from=\"0 20 20\" to=\"360 20 20\" dur=\"1s\" repeatCount=\"indefinite\"/></circle></svg>");
        builder.CloseElement();
    }
}
