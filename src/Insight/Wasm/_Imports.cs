/*
 * Component class whose using directives bring the component, forms, routing, authorization, HTTP,
 * JS interop and Syncfusion namespaces into scope for this file. It carries an Authorize attribute
 * and renders nothing itself.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.JSInterop;
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Syncfusion.Blazor;
using DraveRa.Core.Views.Inputs;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;

namespace DraveRa.Insight.Wasm
{
    [Authorize]
    public class _Imports : ComponentBase
    {
        /// <summary>
        /// The empty override emits no frames, so rendering this component produces no output.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
        }
    }
}
