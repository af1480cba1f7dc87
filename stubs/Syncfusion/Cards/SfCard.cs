// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// The card parts are plain containers with card class names.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Cards;

internal static class Card
{
    internal static void Block(RenderTreeBuilder builder, string cssClass, RenderFragment? content)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", cssClass);
        builder.AddContent(2, content);
        builder.CloseElement();
    }
}

public class SfCard : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    protected override void BuildRenderTree(RenderTreeBuilder builder) => Card.Block(builder, "e-card", ChildContent);
}

/// <summary>
/// This takes no parameters and renders an empty e-card-image div, so no picture or title shows.
/// Syncfusion's CardImage shows its image.
/// </summary>
public class CardImage : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder) => Card.Block(builder, "e-card-image", null);
}

public class CardContent : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    protected override void BuildRenderTree(RenderTreeBuilder builder) => Card.Block(builder, "e-card-content", ChildContent);
}

public class CardFooter : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    protected override void BuildRenderTree(RenderTreeBuilder builder) => Card.Block(builder, "e-card-footer", ChildContent);
}

public class CardFooterContent : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    protected override void BuildRenderTree(RenderTreeBuilder builder) => Card.Block(builder, "e-card-footer-content", ChildContent);
}
