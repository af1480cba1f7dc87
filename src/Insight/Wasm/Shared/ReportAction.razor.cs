/*
 * Renders a report as a clickable action. OnInitialized derives a label, a tooltip and an
 * attribute dictionary holding class, style and title from the parameters once. Activating the
 * action passes the bound Report to RenderReport. Interactive reports store their parameters in
 * local storage and open a URL through a JavaScript helper. Other reports are mapped to a
 * RemoteFile and handed to the inherited DownloadFile.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using RemoteFile = DraveRa.Core.Models.Insight.RemoteFile;
using Report = DraveRa.Core.Models.Insight.Report;
using Blazored.LocalStorage;

namespace DraveRa.Insight.Wasm.Shared
{
  [Authorize]
  public partial class ReportAction : FileAction
  {
    #region Members
    /// <summary>
    /// Filled only in OnInitialized, which Blazor runs once, so later parameter changes leave these
    /// attributes as they were; each key is added at most once, which keeps Dictionary.Add from
    /// throwing on a duplicate.
    /// </summary>
    private readonly Dictionary<string, object> attributes = new();
    #endregion

    #region Constructors
    public ReportAction() : base()
    {
    }
    #endregion

    #region Properties
    [Parameter]
    public string CssClass { get; set; } = string.Empty;

    [Parameter]
    public string Color { get; set; } = string.Empty;

    [Parameter]
    public string FontSize { get; set; } = string.Empty;

    [Parameter]
    public string Label { get; set; } = string.Empty;

    [Parameter]
    public string Tooltip { get; set; } = string.Empty;

    [Inject]
    protected ILocalStorageService LocalStorage { get; set; }

    [Parameter]
    public Report Report { get; set; } = null;
    #endregion

    #region Methods
    protected override void OnInitialized()
    {
      base.OnInitialized();

      #region Behavior
      // The fallback to the report title is skipped for icon-style actions whose CssClass contains
      // report-icon.
      if (string.IsNullOrWhiteSpace(Label) && !CssClass.Contains("report-icon"))
      {
        Label = Report?.Title ?? string.Empty;
      }

      if (!string.IsNullOrWhiteSpace(CssClass))
      {
        attributes.Add("class", CssClass);
      }

      // Example: Color red, no Report and FontSize 12px build
      // color:red;cursor:default;font-size:12px;.
      string style = string.Empty;
      if (!string.IsNullOrWhiteSpace(Color))
      {
        style += "color:" + Color + ";";
      }
      if (Report == null)
      {
        style += "cursor:default;";
      }
      if (!string.IsNullOrWhiteSpace(FontSize))
      {
        style += "font-size:" + FontSize + ";";
      }
      if (!string.IsNullOrWhiteSpace(style))
      {
        attributes.Add("style", style);
      }

      if (string.IsNullOrWhiteSpace(Tooltip))
      {
        Tooltip = Report?.Description ?? string.Empty;
      }
      // The title attribute is added only when a Report is bound, even if a Tooltip was passed in.
      if (Report != null && !string.IsNullOrWhiteSpace(Tooltip))
      {
        attributes.Add("title", Tooltip);
      }
      #endregion
    }

    #region Event handling
    private async Task OnActionStarted()
    {
      await RenderReport(Report);
    }
    #endregion
    #endregion

    #region Functions
    public async Task RenderReport(Report report)
    {
      #region Behavior
      if (report == null) { return; }

      if (report is not null)
      {
        if (report.IsInteractive)
        {
          // The parameters are written under the key action before the link is opened, so they are
          // already stored when it opens.
          await LocalStorage.SetItemAsync("action", report.InteractiveParameters);
          await JsRuntime.InvokeVoidAsync("WasmUiHelper.openLink", report.InteractiveUrl);
        }
        else
        {
          await DownloadFile(DataService.Mapper.Map<RemoteFile>(report));
        }
      }
      #endregion
    }
    #endregion
  }
}
