/*
 * An authorized dashboard page routed at /respond/{id} that only sets shared view state: at
 * initialization it copies the dashboard search placeholder into ViewService, and whenever
 * parameters are set it flags ViewService when the profile lacks the crises feature. It renders no
 * markup of its own.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using DraveRa.Insight.Wasm.Shared;
using Syncfusion.Blazor.CircularGauge;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Popups;
using DraveRa.Insight.Wasm.Shared.Layouts;
using Microsoft.AspNetCore.Components.Web;
using System.Security.Claims;

namespace DraveRa.Insight.Wasm.Pages.User
{
	[Authorize]
	[Layout(typeof(DashboardLayout))]
	[Route("/respond/{id}")]
	public class RespondDisaster : DashboardPage
    {

		protected override async Task OnInitializedAsync()
        {           
			base.OnInitialized();
			ViewService.SearchPlaceholder = dashboard.SearchPlaceholder;
	
			// Awaits an already-completed task, so this method still finishes synchronously.
			await Task.FromResult(0);
		}

		protected override void OnParametersSet()
		{
			// Runs on every parameter set, such as a new id, so the flag follows the current
			// profile.
			ViewService.IsNoFeature = !PageContext.UserProfile.IsCrisesFeatureAvailable;
		}

		/// <summary>
		/// Left empty, so the page body inside DashboardLayout has no content.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
		}

	}
}
