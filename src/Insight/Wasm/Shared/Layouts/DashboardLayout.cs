/*
 * Renders the main toolbar followed by a dashboard-wrapper div holding the page body. Its Layout
 * attribute nests it inside PageLayout, so this output lands in that layout's page-content area.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DraveRa.Insight.Wasm.Shared.Layouts
{
    [Authorize]
    [Layout(typeof(PageLayout))]
    public class DashboardLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MainToolbar>(0);
            builder.CloseComponent();

            builder.AddMarkupContent(1, "\r\n");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dashboard-wrapper");
            builder.AddContent(4, Body);
            builder.CloseElement();
        }
    }
}
