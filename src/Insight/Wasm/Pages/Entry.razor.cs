namespace DraveRa.Insight.Wasm.Pages;

using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using DraveRa.Core.DataTransfers;
using DraveRa.Core.Services.Insight;
using DraveRa.Insight.Wasm.Shared;
using DraveRa.Insight.Wasm.Shared.Layouts;
using UserLicense = DraveRa.Core.DataTransfers.UserLicense;

/// <summary>
/// Provides component responsible for the common user entry point.
/// </summary>
[AllowAnonymous]
[Authorize]
[Layout(typeof(MainLayout))]
[Route("/")]
public class Entry : ComponentBase
{
  #region Inject properties
  /// <summary>
  /// Gets or sets the configuration.
  /// </summary>
  [Inject]
  private IConfiguration Configuration { get; set; }

  /// <summary>
  /// Gets or sets the data service.
  /// </summary>
  [Inject]
  private IDataService DataService { get; set; }

  /// <summary>
  /// Gets or sets the JS runtime.
  /// </summary>
  [Inject]
  private IJSRuntime JsRuntime { get; set; }

  /// <summary>
  /// Gets or sets the navigation manager.
  /// </summary>
  [Inject]
  private NavigationManager Navigation { get; set; }
  #endregion Inject properties

  #region Cascading parameters
  /// <summary>
  /// Gets or sets context of the page.
  /// </summary>
  [CascadingParameter]
  protected CascadingContext PageContext { get; set; }
  #endregion Cascading parameters

  #region Component parameters
  /// <summary>
  /// Gets or sets the value indicating whether to show license terms is read or not.
  /// </summary>
  [Parameter]
  public bool HasServiceTermsRead { get; set; }

  /// <summary>
  /// Gets or sets the value indicating whether to show license terms is accepted or not.
  /// </summary>
  [Parameter]
  public bool HasServiceTermsAccepted { get; set; }
  #endregion Component parameters

  #region Component overrides
  /// <inheritdoc/>
  protected override async Task OnAfterRenderAsync(bool firstRender)
  {
    // Only the first render fills the boxes or navigates; a later render of this page would
    // navigate again.
    if (!firstRender)
    {
      return;
    }

    if (this.PageContext?.IsAuthenticated ?? false)
    {
      if (this.PageContext.UserLicense.IsAcceptanceReqiured)
      {
        // Runs after render because the "serviceTermsNote" element exists only once
        // BuildRenderTree has emitted the terms message box; called before that, the script has no
        // target to fill.
        await this.JsRuntime.InvokeVoidAsync("WasmUiHelper.updateContent", "serviceTermsNote", this.PageContext.UserLicense.PreventionTermsContent);
      }
      else if (this.PageContext.UserLicense.IsQuickStartReqiured)
      {
        await this.JsRuntime.InvokeVoidAsync("WasmUiHelper.updateContent", "quickStartNote", this.PageContext.UserLicense.QuickStartTermsContent);
      }
      else if (this.PageContext.UserProfile.HasFirstLogIn)
      {
        // First-time users are sent to settings only once no terms or quick start still need
        // confirming, since those branches are checked first.
        this.Navigation.NavigateTo("settings");
      }
      else
      {
        this.OnLandingStarted();
      }
    }
    else
    {
      // The current address is the return address, so the user comes back here, with its query
      // string intact, after signing in.
      this.Navigation.NavigateToLogin("authentication/login", new InteractiveRequestOptions { Interaction = InteractionType.SignIn, ReturnUrl = this.Navigation.Uri });
    }
  }

  /// <inheritdoc/>
  protected override void BuildRenderTree(RenderTreeBuilder builder)
  {
    // Renders nothing while the context is missing or the user is signed out; OnAfterRenderAsync
    // then redirects to login.
    if (!(this.PageContext?.IsAuthenticated ?? false))
    {
      return;
    }

    if (this.PageContext.UserLicense.IsAcceptanceReqiured)
    {
      // Sequence numbers 0-27 are shared with BuildServiceTermsContent and 28-35 with the quick
      // start branch, so each frame keeps a distinct sequence for diffing; keep them unique when
      // adding frames.
      builder.OpenComponent<MessageBox>(0);
      builder.AddAttribute(1, "IsActionShown", true);
      // Accept stays disabled until the checkbox sets HasServiceTermsAccepted, so the terms cannot
      // be accepted without ticking it.
      builder.AddAttribute(2, "IsActionDisabled", !this.HasServiceTermsAccepted);
      builder.AddAttribute(3, "IsLogoutShown", true);
      builder.AddAttribute(4, "ActionLabel", Resources.Labels.HeaderAccept.Value);
      builder.AddAttribute(5, "ActionClicked", EventCallback.Factory.Create<string>(this, this.OnServiceTermsAccepted));
      builder.AddAttribute(6, "ChildContent", new RenderFragment(this.BuildServiceTermsContent));
      builder.CloseComponent();
    }
    else if (this.PageContext.UserLicense.IsQuickStartReqiured)
    {
      builder.OpenComponent<MessageBox>(28);
      builder.AddAttribute(29, "IsActionShown", true);
      builder.AddAttribute(30, "IsActionDisabled", false);
      builder.AddAttribute(31, "IsLogoutShown", true);
      builder.AddAttribute(32, "ActionLabel", Resources.Labels.HeaderContinue.Value);
      builder.AddAttribute(33, "ActionClicked", EventCallback.Factory.Create<string>(this, this.OnQuickStartAccepted));
      builder.AddAttribute(34, "ChildContent", new RenderFragment(this.BuildQuickStartContent));
      builder.CloseComponent();
    }
  }
  #endregion Component overrides

  #region Private methods
  /// <summary>
  /// Builds the content of the service terms message.
  /// </summary>
  private void BuildServiceTermsContent(RenderTreeBuilder content)
  {
    content.OpenElement(7, "div");
    content.AddMarkupContent(8, "<p id=\"serviceTermsNote\"></p>");

    content.OpenElement(9, "p");
    content.OpenElement(10, "span");
    content.AddAttribute(11, "class", "item-action");
    content.AddAttribute(12, "title", Resources.Labels.ServiceTermsTitle);
    content.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnServiceTermsRead));
    content.AddContent(14, Resources.Labels.ServiceTermsLabel.Value);
    content.CloseElement();
    content.CloseElement();

    content.OpenElement(16, "p");
    content.OpenElement(17, "label");
    // The toggle looks disabled until the terms link has been opened; this changes only the CSS
    // class, the checkbox itself stays enabled.
    content.AddAttribute(18, "class", "toggle" + (this.HasServiceTermsRead ? string.Empty : " disabled"));
    content.OpenElement(19, "span");
    content.AddContent(20, Resources.Labels.ServiceTermsAccepted.Value);
    content.CloseElement();
    content.OpenElement(22, "input");
    content.AddAttribute(23, "type", "checkbox");
    content.AddAttribute(24, "autocomplete", "off");
    content.AddAttribute(25, "checked", BindConverter.FormatValue(this.HasServiceTermsAccepted));
    content.AddAttribute(26, "onchange", EventCallback.Factory.CreateBinder(this, value => this.HasServiceTermsAccepted = value, this.HasServiceTermsAccepted));
    // Tells the renderer that onchange updates "checked", so the browser's own checkbox state is
    // not overwritten by a stale value.
    content.SetUpdatesAttributeName("checked");
    content.CloseElement();
    content.AddMarkupContent(27, "<span class='checkmark'></span>");
    content.CloseElement();
    content.CloseElement();

    content.CloseElement();
  }

  /// <summary>
  /// Builds the content of the quick start message.
  /// </summary>
  private void BuildQuickStartContent(RenderTreeBuilder content)
  {
    content.AddMarkupContent(35, "<div id=\"quickStartNote\"></div>");
  }

  /// <summary>
  /// Landing view entry point.
  /// </summary>
  private void OnLandingStarted()
  {
    // Keeps an existing "action" query value; with none, or only whitespace, "prevent" is used,
    // e.g. "/" becomes "/?action=prevent".
    this.Navigation.TryGetQueryValue<string>("action", out string actionName);
    this.Navigation.NavigateTo(this.Navigation.UpdateQueryString(string.IsNullOrWhiteSpace(actionName) ? "prevent" : actionName, "action"));
  }

  /// <summary>
  /// Event raised after service terms has been read.
  /// </summary>
  private async Task OnServiceTermsRead()
  {
    // With no link there is nothing to open, so HasServiceTermsRead stays false and the toggle
    // keeps its disabled look.
    if (string.IsNullOrWhiteSpace(this.PageContext.UserLicense.PreventionTermsLink))
    {
      return;
    }

    await this.JsRuntime.InvokeVoidAsync("WasmUiHelper.openLink", this.PageContext.UserLicense.PreventionTermsLink);
    this.HasServiceTermsRead = true;
    // Needed because this handler is wired to a plain onclick inside a child fragment, and the new
    // read state must reach the toggle class.
    this.StateHasChanged();
  }

  /// <summary>
  /// Event raised after service terms has been accepted.
  /// </summary>
  private async Task OnServiceTermsAccepted()
  {
    // The acceptance is logged and the licence saved before the local flag is cleared; if either
    // call throws, the flag stays set and the terms box is still shown.
    await this.DataService.InsertResourceLog(this.PageContext.UserLicense.PreventionTermsId);
    await this.DataService.UpdateUserLicense(this.DataService.Mapper.Map<UserLicense>(this.PageContext.UserLicense));
    // Clearing the flag on the shared context stops later renders from showing the terms box again
    // during this session.
    this.PageContext.UserLicense.IsAcceptanceReqiured = false;
    this.OnLandingStarted();
  }

  /// <summary>
  /// Event raised after quick start has been viewed.
  /// </summary>
  private async Task OnQuickStartAccepted()
  {
    await this.DataService.InsertResourceLog(this.PageContext.UserLicense.QuickStartTermsId);
    await this.DataService.UpdateUserLicense(this.DataService.Mapper.Map<UserLicense>(this.PageContext.UserLicense));
    // Same order as terms acceptance: log, save, then clear the flag so the quick start box is no
    // longer shown.
    this.PageContext.UserLicense.IsQuickStartReqiured = false;
    this.OnLandingStarted();
  }
  #endregion Private methods
}
