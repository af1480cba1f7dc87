using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using DraveRa.Core.Models.Insight;
using DraveRa.Insight.Wasm.Shared;
using DraveRa.Insight.Wasm.Shared.Adaptors;
using DraveRa.Insight.Wasm.Shared.Layouts;
using Syncfusion.Blazor.DataVizCommon;
using Syncfusion.Blazor.Grids;

namespace DraveRa.Insight.Wasm.Pages.User;

[Authorize]
[Layout(typeof(DashboardLayout))]
[Route("/prevent")]
public partial class PreventSummary : DashboardPage, IDisposable
{
    private SfGrid<RiskCompany> multiriskTable = default!;
    private Metric sharingMetric = new();
    private Metric completionMetric = new();
    private Metric ratingMetric = new();
    private Metric mitigationMetric = new();
    private Metric outageMetric = new();
    /// <summary>
    /// Created empty so the panel header can bind its title and reports without null checks.
    /// </summary>
    private Metric multiriskMetric = new();
}
