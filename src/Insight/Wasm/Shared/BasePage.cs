/*
 * Provides a base component that injects configuration, data access, JS interop and navigation,
 * receives a cascading page context and an optional Id parameter, and loads reports as Insight
 * models.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using DraveRa.Core.Services;
using DraveRa.Core.Models.Insight;
using Microsoft.Extensions.Configuration;
using DraveRa.Core.Services.Insight;

namespace DraveRa.Insight.Wasm.Shared
{
	public class BasePage:ComponentBase
	{
		[Inject] protected IConfiguration Configuration { get; set; }
		[Inject] protected IDataService DataService { get; set; }
		[Inject] protected IJSRuntime JsRuntime { get; set; }
		[Inject] protected NavigationManager Navigation { get; set; }
		[CascadingParameter] protected CascadingContext PageContext { get; set; }
		[Parameter] public string? Id { get; set; }

		/// <summary>
		/// Forwards all three arguments to the data service unchanged, with onlyDetailed defaulting
		/// to false and companyId to null.
		/// </summary>
		protected async Task<IEnumerable<Report>> RetrieveReports(string category, bool onlyDetailed = false, string companyId = null)
		{
			var mapper = DataService.Mapper;
			var dataReports = await DataService.GetReport(category, onlyDetailed, companyId);
			// Converts the raw service result with the service's own mapper.
			return mapper.Map<IEnumerable<Report>>(dataReports);
		}


	}
}
