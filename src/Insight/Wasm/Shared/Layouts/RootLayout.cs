/*
 * The outermost layout of the chain: it renders only the body it receives and, like every layout
 * here, requires authorization.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DraveRa.Insight.Wasm.Shared.Layouts
{
    [Authorize]
    public class RootLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, Body);
        }
    }
}
