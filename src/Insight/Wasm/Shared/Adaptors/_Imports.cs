/*
 * A component carrying the Authorize attribute, whose render tree stays empty, so it displays
 * nothing.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace DraveRa.Insight.Wasm.Shared.Adaptors;

[Authorize]
public class _Imports : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
    }
}
