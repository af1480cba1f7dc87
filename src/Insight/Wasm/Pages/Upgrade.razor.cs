/*
 * Runs the signed-in user's license upgrade as up to three steps, chosen from flags on the
 * cascaded UserLicense: an optional note, then optional service terms, then a final message.
 * BuildRenderTree renders a MessageBox that holds an empty placeholder for the current step.
 * OnAfterRenderAsync then fills that placeholder through the WasmUiHelper.updateContent JavaScript
 * call. Accepting the note or the terms logs the resource, saves the license, and clears the step
 * flag so the next render moves on. Finishing navigates to the identity redirect URI.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using static DraveRa.Insight.Wasm.Resources;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Services.Insight;
using DraveRa.Core.Utility;
using DraveRa.Insight.Wasm.Shared;
using DraveRa.Insight.Wasm.Shared.Layouts;
using UserLicense = DraveRa.Core.DataTransfers.UserLicense;

namespace DraveRa.Insight.Wasm.Pages
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/upgrade")]
    public class Upgrade : ComponentBase
    {
        #region Variables

        /// <summary>
        /// Filled by the component reference capture in RenderServiceTerms, so it stays null until
        /// the terms step has rendered; OnUpgradeTermsRead then awaits a completed task instead of
        /// downloading.
        /// </summary>
        private FileAction fileAction;

        #endregion

        #region Properties

        [Inject]
        private IConfiguration Configuration { get; set; }

        [Inject]
        private IDataService DataService { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        [CascadingParameter]
        protected CascadingContext PageContext { get; set; }

        /// <summary>
        /// Only changes the toggle label's class between "toggle" and "toggle disabled"; it does
        /// not disable the checkbox itself.
        /// </summary>
        [Parameter]
        public bool HasUpgradeTermsRead { get; set; }

        /// <summary>
        /// Two-way bound to the agreement checkbox; while it is false, the terms MessageBox action
        /// is disabled.
        /// </summary>
        [Parameter]
        public bool HasUpgradeTermsAccepted { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Runs after every render, not just the first, so the current step's placeholder is
        /// refilled each time. The branch order matches BuildRenderTree, so the targeted element id
        /// is the one just rendered.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (PageContext.UserLicense.IsUpgradeNoteReqiured)
            {
                await JsRuntime.InvokeVoidAsync("WasmUiHelper.updateContent",
                    "upgradeNote", PageContext.UserLicense.UpgradeNoteContent);
            }
            else if (PageContext.UserLicense.IsUpgradeTermsReqiured)
            {
                await JsRuntime.InvokeVoidAsync("WasmUiHelper.updateContent",
                    "serviceTermsNote", PageContext.UserLicense.UpgradeTermsContent);
            }
            else await OnUpgradeMessageShown();
        }

        /// <summary>
        /// If no terms step follows, the license is sent for update while IsUpgradeTermsReqiured is
        /// true, and the local flag is then set back to false so the flow skips straight to the
        /// message.
        /// </summary>
        private async Task OnUpgradeNoteAccepted()
        {
            await DataService.InsertResourceLog(PageContext.UserLicense.UpgradeNoteId);

            if (!PageContext.UserLicense.IsUpgradeTermsReqiured)
            {
                PageContext.UserLicense.IsUpgradeTermsReqiured = true;
                await DataService.UpdateUserLicense(DataService.Mapper.Map<UserLicense>(PageContext.UserLicense));
                PageContext.UserLicense.IsUpgradeTermsReqiured = false;

                PageContext.UserProfile.IsUpgradeable = false;
            }

            // With the note flag cleared, the next render takes the terms branch or the message
            // branch.
            PageContext.UserLicense.IsUpgradeNoteReqiured = false;
            StateHasChanged();

            await OnUpgradeMessageShown();
        }

        private async Task OnUpgradeTermsRead()
        {
            if (string.IsNullOrWhiteSpace(PageContext.UserLicense.UpgradeTermsLink)) return;

            // RemoveEmptyEntries drops empty segments, so "/terms/a.pdf" and "terms/a.pdf" both
            // give container "terms" and name "a.pdf". A single segment such as "a.pdf" gives
            // container "/" and name "a.pdf".
            var link = PageContext.UserLicense.UpgradeTermsLink.Split(new [] { "/" }, StringSplitOptions.RemoveEmptyEntries);
            await (fileAction?.DownloadFile(new Core.Models.Insight.Blob
            {
                Container = link.Length > 1 ? link[0] : "/",
                Name = link.Length > 1 ? link[1] : link[0],
                FileName = link.Length > 1 ? link[1] : link[0]
            }) ?? Task.CompletedTask);

            // Reading unlocks the agreement toggle; see its class in RenderServiceTerms.
            HasUpgradeTermsRead = true;
            StateHasChanged();
        }

        private async Task OnUpgradeTermsAccepted()
        {
            // The license is updated before the local terms flag is cleared, so the value sent
            // still has IsUpgradeTermsReqiured set.
            await DataService.InsertResourceLog(PageContext.UserLicense.UpgradeTermsId);
            await DataService.UpdateUserLicense(DataService.Mapper.Map<UserLicense>(PageContext.UserLicense));
            PageContext.UserLicense.IsUpgradeTermsReqiured = false;

            PageContext.UserProfile.IsUpgradeable = false;
            StateHasChanged();

            await OnUpgradeMessageShown();
        }

        private async Task OnUpgradeMessageShown()
        {
            // Binds the HostConfiguration section on every call. A blank SupportAddress becomes an
            // empty string before it is passed as the format argument for UpgradeMessageContent.
            var hostConfiguration = Configuration.GetSection(nameof(HostConfiguration)).Get<HostConfiguration>();

            await JsRuntime.InvokeVoidAsync("WasmUiHelper.updateContent",
                "upgradeMessage", Strings.TryFormat(PageContext.UserLicense.UpgradeMessageContent, 
                    string.IsNullOrWhiteSpace(hostConfiguration.SupportAddress) ? string.Empty : hostConfiguration.SupportAddress));
        }

        private void OnUpgradeFinished()
        {
            // Binds IdentityConfiguration on each call and leaves the page for its RedirectUri.
            var identityConfiguration = Configuration.GetSection(nameof(IdentityConfiguration)).Get<IdentityConfiguration>();
            Navigation.NavigateTo(identityConfiguration.RedirectUri);
        }

        #endregion

        #region Rendering

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // MainLayout has no #mainPage, the target of the toasts that the terms download shows.
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "id", "mainPage");
            // Each branch gives RenderMessageBox a base sequence that covers seven slots, base to
            // base+6: 0–6, 8–14 and 39–45. The content fragments use 7, 15–38 and 46, and this
            // wrapper uses 47–48, so no two frames share a number.
            if (PageContext.UserLicense.IsUpgradeNoteReqiured)
            {
                RenderMessageBox(builder, 0, false, true, Labels.HeaderContinue.Value,
                    EventCallback.Factory.Create<string>(this, OnUpgradeNoteAccepted), RenderUpgradeNote);
            }
            else if (PageContext.UserLicense.IsUpgradeTermsReqiured)
            {
                RenderMessageBox(builder, 8, !HasUpgradeTermsAccepted, true, Labels.HeaderAgree.Value,
                    EventCallback.Factory.Create<string>(this, OnUpgradeTermsAccepted), RenderServiceTerms);
            }
            else
            {
                RenderMessageBox(builder, 39, false, false, Labels.HeaderContinue.Value,
                    EventCallback.Factory.Create<string>(this, OnUpgradeFinished), RenderUpgradeMessage);
            }
            builder.CloseElement();
        }

        /// <summary>
        /// The action button is always shown; only its disabled state, the cancel button, the
        /// label, the callback and the content change per step.
        /// </summary>
        private static void RenderMessageBox(RenderTreeBuilder builder, int sequence, bool isActionDisabled, bool isCancelShown,
            string actionLabel, EventCallback<string> actionClicked, RenderFragment content)
        {
            builder.OpenComponent<MessageBox>(sequence);
            builder.AddAttribute(sequence + 1, "IsActionShown", true);
            builder.AddAttribute(sequence + 2, "IsActionDisabled", isActionDisabled);
            builder.AddAttribute(sequence + 3, "IsCancelShown", isCancelShown);
            builder.AddAttribute(sequence + 4, "ActionLabel", actionLabel);
            builder.AddAttribute(sequence + 5, "ActionClicked", actionClicked);
            builder.AddAttribute(sequence + 6, "ChildContent", content);
            builder.CloseComponent();
        }

        private void RenderUpgradeNote(RenderTreeBuilder builder)
        {
            // Empty target for UpgradeNoteContent, which OnAfterRenderAsync writes in after
            // render.
            builder.AddMarkupContent(7, "<div id=\"upgradeNote\"></div>");
        }

        private void RenderUpgradeMessage(RenderTreeBuilder builder)
        {
            // Empty target that OnUpgradeMessageShown fills with the formatted upgrade message.
            builder.AddMarkupContent(46, "<div id=\"upgradeMessage\"></div>");
        }

        private void RenderServiceTerms(RenderTreeBuilder builder)
        {
            builder.OpenElement(15, "div");
            // Placeholder for UpgradeTermsContent, which OnAfterRenderAsync writes in while the
            // terms step is current.
            builder.AddMarkupContent(16, "<p id=\"serviceTermsNote\"></p>\r\n                ");

            builder.OpenElement(17, "p");
            builder.OpenElement(18, "span");
            builder.AddAttribute(19, "class", "item-action");
            builder.AddAttribute(20, "title", Labels.ServiceTermsTitle);
            // Clicking the label downloads the terms through the FileAction rendered beside it and
            // then marks them read.
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnUpgradeTermsRead));
            builder.AddContent(22, Labels.ServiceTermsLabel.Value);
            builder.CloseElement();
            builder.AddMarkupContent(23, "\r\n                    ");
            builder.OpenComponent<FileAction>(24);
            // Keeps the rendered FileAction instance so OnUpgradeTermsRead can call DownloadFile
            // on it.
            builder.AddComponentReferenceCapture(25, component => fileAction = (FileAction)component);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(26, "\r\n                ");

            builder.OpenElement(27, "p");
            builder.OpenElement(28, "label");
            builder.AddAttribute(29, "class", "toggle" + (HasUpgradeTermsRead ? string.Empty : " disabled"));
            builder.OpenElement(30, "span");
            builder.AddContent(31, Labels.ServiceTermsAgreed.Value);
            builder.CloseElement();
            builder.AddMarkupContent(32, "\r\n                        ");
            builder.OpenElement(33, "input");
            builder.AddAttribute(34, "type", "checkbox");
            builder.AddAttribute(35, "autocomplete", "off");
            // The checked state comes from HasUpgradeTermsAccepted, and the binder writes each
            // change back to it. SetUpdatesAttributeName tells the renderer that the browser
            // updates "checked" itself.
            builder.AddAttribute(36, "checked", BindConverter.FormatValue(HasUpgradeTermsAccepted));
            builder.AddAttribute(37, "onchange", EventCallback.Factory.CreateBinder(this,
                new Action<bool>(value => HasUpgradeTermsAccepted = value), HasUpgradeTermsAccepted));
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();
            // Decorative checkmark span drawn next to the checkbox inside the toggle label.
            builder.AddMarkupContent(38, "\r\n                        <span class='checkmark'></span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        #endregion
    }
}
