#pragma warning disable CS8618
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using DraveRa.AppService.Client;
using DraveRa.AppService.DataTransfers.Parameters;
using DraveRa.Application.Base.Exceptions;
using DraveRa.Application.Base.Exceptions.Base;
using DraveRa.Core.Models.Actions;
using DraveRa.Core.Models.Actions.Types;
using DraveRa.Core.Models.Insight;
using DraveRa.Insight.Wasm.Shared;
using DraveRa.Insight.Wasm.Shared.Layouts;
using DraveRa.Insight.Wasm.Shared.Models;

namespace DraveRa.Insight.Wasm.Pages.User
{
    [Authorize]
    [Layout(typeof(DashboardLayout))]
    [Route("/prevent/{id}")]
    public partial class PreventCompany : DashboardPage
    {
        /// <summary>
        /// Set from the "{id}" route segment; starts empty so it is never null before routing
        /// supplies a value.
        /// </summary>
        string companyId = string.Empty;
        /// <summary>
        /// Each metric starts as an empty instance rather than null, so rendering before data
        /// arrives does not dereference null.
        /// </summary>
        Metric impactedMetric = new Metric();
        Metric respondedMetric = new Metric();
        Metric ratingMetric = new Metric();
        Metric mitigationMetric = new Metric();
        Metric outageMetric = new Metric();
        Metric risksMetric = new Metric();
    }
}
