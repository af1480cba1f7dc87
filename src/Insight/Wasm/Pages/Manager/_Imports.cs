/*
 * Declares an empty component whose only effect comes from its attributes, so it renders nothing
 * itself but requires authorization and uses the dashboard layout.
 */
using DraveRa.Insight.Wasm.Shared.Layouts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.JSInterop;
using DraveRa.Insight.Wasm;
using DraveRa.Insight.Wasm.Shared;
using Microsoft.AspNetCore.Authorization;
namespace DraveRa.Insight.Wasm.Pages.Manager
{
    /// <summary>
    /// With no policy or roles given, the attribute only requires an authenticated user.
    /// </summary>
    [Authorize]
    [Layout(typeof(DashboardLayout))]
    public class _Imports : ComponentBase
    {
    }
}
