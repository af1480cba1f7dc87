/*
 * Exposes the Reports parameter that holds the reports a list displays.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Lists;
using Report = DraveRa.Core.Models.Insight.Report;

namespace DraveRa.Insight.Wasm.Shared
{
  /// <summary>
  /// This component displays the given reports.
  /// </summary>
  [Authorize]
  public partial class ReportList : ComponentBase
  {
    #region Properties
    /// <summary>
    /// Defaults to an empty sequence, so it is not null unless a caller passes null.
    /// </summary>
    [Parameter]
    public IEnumerable<Report> Reports { get; set; } = Enumerable.Empty<Report>();
    #endregion

    #region Event handling
    private async Task OnSubscriptionClicked(Report report)
    {
      await Task.FromResult(0);
    }
    #endregion
  }
}
