/*
 * Renders the main menu followed by a div holding the page body, and nests inside MainLayout. The
 * div's mainPage id is the element ToastBox targets to place its toasts.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DraveRa.Insight.Wasm.Shared.Layouts
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    public class PageLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MainMenu>(0);
            builder.CloseComponent();

            builder.AddMarkupContent(1, "\r\n");

            builder.OpenElement(2, "div");
            // Renaming this id would leave ToastBox's "#mainPage" target selector matching
            // nothing.
            builder.AddAttribute(3, "id", "mainPage");
            builder.AddAttribute(4, "class", "page-content");
            builder.AddContent(5, Body);
            builder.CloseElement();
        }
    }
}
