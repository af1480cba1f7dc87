/*
 * Renders the application's main toolbar (search or page header, view toggle, reports, full
 * screen, recommendations and profile actions) and keeps it in step with the shared IViewService.
 * The component subscribes to the service's PropertyChanged event on initialization and
 * unsubscribes on disposal. Each change recomputes the cached visibility flags, closes any popup
 * whose item has become hidden, and forces a re-render. The render tree is built by hand in
 * BuildRenderTree, which delegates each toolbar item to a helper. Click handlers either write back
 * to the view service, navigate, or call JavaScript helpers for full screen and session storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.ComponentModel;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Services.Insight;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Lists;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.DropDowns;

namespace DraveRa.Insight.Wasm.Shared
{
    /// <summary>
    /// Requires an authenticated user, because the toolbar offers password reset and logout.
    /// </summary>
    [Authorize]
    public class MainToolbar : ComponentBase, IDisposable
    {
        [Inject]
        private IConfiguration Configuration { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        [Inject]
        private IViewService ViewService { get; set; }

        [Inject]
        private SignOutSessionStateManager SignOutManager { get; set; }

        /// <summary>
        /// Cascaded from an ancestor component; it is not read anywhere in this class.
        /// </summary>
        [CascadingParameter]
        private CascadingContext PageContext { get; set; }

        /// <summary>
        /// Set by the parent; when true, the password-reset and logout items are shown.
        /// </summary>
        [Parameter]
        public bool IsProfileView { get; set; }

        /// <summary>
        /// Starts true so that the header text, not the search box, renders until the first
        /// PropertyChanged notification arrives.
        /// </summary>
        private bool isSearchDisabled = true;
        /// <summary>
        /// Read once from JavaScript during initialization and never refreshed afterwards.
        /// </summary>
        private bool isFullScreenDisabled;

        private bool isReportsVisible;
        private bool isRecommendationVisible;

        /// <summary>
        /// Component references are captured during rendering, so they stay null before the first
        /// render and are only used with null-conditional calls.
        /// </summary>
        private SfAutoComplete<string, ListItem> searchBox;
        private SfTooltip reportList;
        private SfTooltip recommendationList;

        /// <summary>
        /// The handler is attached before the JS interop await, so a view change raised while that
        /// call is pending still updates the flags.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            ViewService.PropertyChanged += OnViewChanged;

            isFullScreenDisabled = await JsRuntime.InvokeAsync<bool>("WasmUiHelper.isFullScreenDisabled");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed path does work here: it detaches the handler so that the view service
        /// no longer holds a reference to this component through its event.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ViewService.PropertyChanged -= OnViewChanged;
            }
        }

        /// <summary>
        /// Every property change is treated alike, whatever e.PropertyName is, so the full toolbar
        /// state is recomputed on each notification.
        /// </summary>
        private void OnViewChanged(object sender, PropertyChangedEventArgs e)
        {
            // Search is offered only when the current view supplies a non-blank placeholder.
            isSearchDisabled = string.IsNullOrWhiteSpace(ViewService.SearchPlaceholder);

            // Reports and recommendations both require the view not to be flagged IsNoFeature and
            // to have at least one entry. For example, an empty Reports list hides the reports
            // item even when features are enabled.
            isReportsVisible = !ViewService.IsNoFeature && ViewService.Reports.Any();
            isRecommendationVisible = !ViewService.IsNoFeature && ViewService.Recommendations.Any();

            // The tooltips are sticky, so an open popup would otherwise stay on screen after its
            // toolbar item is hidden.
            if (!isReportsVisible)
            {
                reportList?.CloseAsync();
            }

            if (!isRecommendationVisible)
            {
                recommendationList?.CloseAsync();
            }

            // The event can fire outside Blazor's own event handling, so the re-render is
            // requested explicitly.
            StateHasChanged();
        }

        private void OnBackClicked()
        {
            Navigation.NavigateTo(ViewService.BackRoute);
        }

        /// <summary>
        /// Wired to the magnifier button so that a click moves keyboard focus into the autocomplete
        /// input.
        /// </summary>
        private async Task OnSearchFocused()
        {
            await (searchBox?.FocusAsync() ?? Task.CompletedTask);
        }

        /// <summary>
        /// Because of the field mapping in BuildSearchItem, args.Value is the selected item's Key
        /// and ItemData.Value is its display text.
        /// </summary>
        private void OnSearchChanged(ChangeEventArgs<string, ListItem> args)
        {
            // A blank value, or an item whose key equals its text ignoring case, leaves the page
            // as it is. For example, Key "north" with Value "North" is ignored. A dereference of
            // ItemData follows, so a non-blank value is assumed to come with an item.
            if (string.IsNullOrWhiteSpace(args.Value) ||
                args.ItemData.Key.Equals(args.ItemData.Value, StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }

            // The chosen display text becomes the placeholder for the next render.
            ViewService.SearchPlaceholder = args.ItemData.Value;

            // The base path comes from the GetPath extension, called with whether a back route
            // exists. The selected key is then appended as the last segment. For example,
            // "/regions" with key "42" becomes "/regions/42", and "/regions/" does not get a
            // second slash.
            var url = Navigation.GetPath(!string.IsNullOrWhiteSpace(ViewService.BackRoute));
            if (!url.EndsWith("/"))
            {
                url += "/";
            }
            url += args.Value;

            Navigation.NavigateTo(url);
        }

        /// <summary>
        /// Only flips the flag on the service; any re-render comes through the service's change
        /// notification.
        /// </summary>
        private void OnViewTypeToggled()
        {
            ViewService.IsPrimaryView = !ViewService.IsPrimaryView;
        }

        /// <summary>
        /// The browser's current full-screen state is queried on every click instead of being
        /// cached, so a state changed outside this component, such as by the browser itself, is
        /// still handled correctly.
        /// </summary>
        private async Task OnFullScreenToggled()
        {
            var isActive = await JsRuntime.InvokeAsync<bool>("WasmUiHelper.isFullScreenActive");
            if (isActive)
            {
                await JsRuntime.InvokeVoidAsync("WasmUiHelper.closeFullScreen");
            }
            else
            {
                await JsRuntime.InvokeVoidAsync("WasmUiHelper.openFullScreen");
            }
        }

        /// <summary>
        /// The settings are bound from the configuration section named after the
        /// IdentityConfiguration type.
        /// </summary>
        private void OnPasswordReset()
        {
            // The cast to IJSInProcessRuntime allows a synchronous call, which the WebAssembly
            // runtime supports. The UriState value is stored under the ResetAction key before
            // navigation, so it remains in the tab's session storage across the redirect.
            var idConfig = Configuration.GetSection(typeof(IdentityConfiguration).Name).Get<IdentityConfiguration>();
            ((IJSInProcessRuntime)JsRuntime).InvokeVoid("sessionStorage.setItem", idConfig.ResetAction, idConfig.UriState);
            // Navigates to the reset URI, which is built from the application's base URI.
            Navigation.NavigateTo(idConfig.AuthorityResetUri(Navigation.BaseUri));
        }

        /// <summary>
        /// The sign-out state must be recorded before navigating, because the authentication logout
        /// page checks for it to confirm that the logout was started by the app.
        /// </summary>
        private async Task OnLogoutStarted()
        {
            await SignOutManager.SetSignOutState();
            Navigation.NavigateTo("authentication/logout");
        }

        /// <summary>
        /// Sequence numbers are literal constants, and each helper uses its own range (10s, 50s,
        /// 60s, 85s, 100s, 140s), so the diffing algorithm sees a stable number for each source
        /// position. The order of the helper calls below sets the left-to-right order of the
        /// toolbar items.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfToolbar>(0);
            builder.AddAttribute(1, "CssClass", "mainToolbar");
            builder.AddAttribute(2, "OverflowMode", Syncfusion.Blazor.Navigations.OverflowMode.Scrollable);
            builder.AddAttribute(3, "Height", "60px");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<ToolbarItems>(5);
                toolbar.AddAttribute(6, "ChildContent", (RenderFragment)(items =>
                {
                    BuildSearchItem(items);
                    BuildViewToggleItem(items);
                    BuildReportsItem(items);
                    BuildFullScreenItem(items);
                    BuildRecommendationsItem(items);
                    BuildProfileItems(items);
                }));
                toolbar.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The search slot is an input-type toolbar item. Its template shows an optional back
        /// button, followed by either the search button and autocomplete or the static page header.
        /// </summary>
        private void BuildSearchItem(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ToolbarItem>(10);
            builder.AddAttribute(11, "Type", Syncfusion.Blazor.Navigations.ItemType.Input);
            builder.AddAttribute(12, "Disabled", isSearchDisabled);
            builder.AddAttribute(13, "Template", (RenderFragment)(template =>
            {
                // The back button appears only when the view supplies a back route.
                if (!string.IsNullOrWhiteSpace(ViewService.BackRoute))
                {
                    template.OpenComponent<SfButton>(14);
                    template.AddAttribute(15, "CssClass", "e-flat");
                    template.AddAttribute(16, "IconCss", "main-icon back-icon");
                    template.AddAttribute(17, "HtmlAttributes", new Dictionary<string, object>() { { "title", Resources.Labels.BackToSummary } });
                    template.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBackClicked));
                    template.CloseComponent();
                }

                if (!isSearchDisabled)
                {
                    template.OpenComponent<SfButton>(19);
                    template.AddAttribute(20, "CssClass", "e-flat");
                    template.AddAttribute(21, "IconCss", "main-icon search-icon");
                    template.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearchFocused));
                    template.CloseComponent();

                    template.OpenComponent<SfAutoComplete<string, ListItem>>(23);
                    template.AddAttribute(24, "Placeholder", ViewService.SearchPlaceholder);
                    template.AddAttribute(25, "Autofill", true);
                    // Suggestions are requested only after at least three characters have been
                    // typed.
                    template.AddAttribute(26, "MinLength", 3);
                    template.AddAttribute(27, "ShowClearButton", true);
                    // Value, ValueChanged and ValueExpression together form a two-way binding of
                    // the input text to ViewService.PageHeader.
                    template.AddAttribute(28, "Value", ViewService.PageHeader);
                    template.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { ViewService.PageHeader = value; }));
                    template.AddAttribute(30, "ValueExpression", (Expression<Func<string>>)(() => ViewService.PageHeader));
                    template.AddAttribute(31, "ChildContent", (RenderFragment)(search =>
                    {
                        search.OpenComponent<SfDataManager>(32);
                        // The custom adaptor hands data requests to the nested SearchAdaptor
                        // component, which supplies the suggestions.
                        search.AddAttribute(33, "Adaptor", Syncfusion.Blazor.Adaptors.CustomAdaptor);
                        search.AddAttribute(34, "ChildContent", (RenderFragment)(manager =>
                        {
                            manager.OpenComponent<Adaptors.SearchAdaptor>(35);
                            manager.CloseComponent();
                        }));
                        search.CloseComponent();

                        search.OpenComponent<AutoCompleteFieldSettings>(36);
                        // Maps ListItem.Key to the selected value and ListItem.Value to the
                        // displayed text, which OnSearchChanged relies on.
                        search.AddAttribute(37, "Value", "Key");
                        search.AddAttribute(38, "Text", "Value");
                        search.CloseComponent();

                        search.OpenComponent<AutoCompleteEvents<string, ListItem>>(39);
                        search.AddAttribute(40, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, ListItem>>(this, OnSearchChanged));
                        search.CloseComponent();
                    }));
                    // The captured reference is what OnSearchFocused uses to focus the input.
                    template.AddComponentReferenceCapture(41, value => searchBox = (SfAutoComplete<string, ListItem>)value);
                    template.CloseComponent();
                }
                else
                {
                    // When search is disabled, the header is shown as plain text in the same slot.
                    template.OpenElement(42, "div");
                    template.OpenElement(43, "span");
                    template.AddAttribute(44, "class", "header-text");
                    template.AddContent(45, ViewService.PageHeader);
                    template.CloseElement();
                    template.CloseElement();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Hidden unless the view enables toggling.
        /// </summary>
        private void BuildViewToggleItem(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ToolbarItem>(50);
            builder.AddAttribute(51, "Visible", ViewService.IsViewToggle);
            builder.AddAttribute(52, "Template", (RenderFragment)(template =>
            {
                template.OpenComponent<SfButton>(53);
                template.AddAttribute(54, "CssClass", "e-flat");
                // The icon and title describe the view a click will switch to: table while the
                // primary view is shown, donut or summary otherwise.
                template.AddAttribute(55, "IconCss", $"main-icon {(ViewService.IsPrimaryView ? "table-icon" : "donut-icon")}");
                template.AddAttribute(56, "IsToggle", true);
                template.AddAttribute(57, "HtmlAttributes", new Dictionary<string, object>() { { "title", string.Format(Resources.Labels.ViewType.Value, (ViewService.IsPrimaryView ? "table" : "summary")) } });
                template.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnViewTypeToggled));
                template.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a button wrapped in a click-opened sticky tooltip whose content is the
        /// ReportList for the current reports.
        /// </summary>
        private void BuildReportsItem(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ToolbarItem>(60);
            builder.AddAttribute(61, "Visible", isReportsVisible);
            builder.AddAttribute(62, "Template", (RenderFragment)(template =>
            {
                template.OpenComponent<SfTooltip>(63);
                template.AddAttribute(64, "CssClass", "action");
                template.AddAttribute(65, "OpensOn", "Click");
                template.AddAttribute(66, "IsSticky", true);
                template.AddAttribute(67, "ShowTipPointer", false);
                template.AddAttribute(68, "Position", Syncfusion.Blazor.Popups.Position.BottomCenter);
                // These offsets shift the popup left and down from its bottom-center anchor. The
                // recommendations popup uses a larger left shift of -180.
                template.AddAttribute(69, "OffsetX", -60d);
                template.AddAttribute(70, "OffsetY", 20d);
                template.AddAttribute(71, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<TooltipTemplates>(72);
                    tooltip.AddAttribute(73, "Content", (RenderFragment)(content =>
                    {
                        content.OpenComponent<ReportList>(74);
                        content.AddAttribute(75, "Reports", ViewService.Reports);
                        content.CloseComponent();
                    }));
                    tooltip.CloseComponent();

                    tooltip.OpenComponent<SfButton>(76);
                    tooltip.AddAttribute(77, "CssClass", "e-flat");
                    tooltip.AddAttribute(78, "IconCss", "main-icon report-icon");
                    tooltip.AddAttribute(79, "HtmlAttributes", new Dictionary<string, object>() { { "title", Resources.Labels.ShowReports } });
                    tooltip.CloseComponent();
                }));
                // The reference lets OnViewChanged close this popup when reports disappear.
                template.AddComponentReferenceCapture(80, value => reportList = (SfTooltip)value);
                template.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Always visible; only its disabled state depends on the initial JavaScript check.
        /// </summary>
        private void BuildFullScreenItem(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ToolbarItem>(85);
            builder.AddAttribute(86, "Template", (RenderFragment)(template =>
            {
                template.OpenComponent<SfButton>(87);
                template.AddAttribute(88, "CssClass", "e-flat");
                template.AddAttribute(89, "IconCss", "main-icon fullscreen-icon");
                template.AddAttribute(90, "HtmlAttributes", new Dictionary<string, object>() { { "title", Resources.Labels.FullScreen } });
                template.AddAttribute(91, "Disabled", isFullScreenDisabled);
                template.AddAttribute(92, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFullScreenToggled));
                template.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Works like the reports item, except the popup lists recommendations in a list view and
        /// the trigger is a labeled outline button instead of an icon.
        /// </summary>
        private void BuildRecommendationsItem(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ToolbarItem>(100);
            builder.AddAttribute(101, "Visible", isRecommendationVisible);
            builder.AddAttribute(102, "Template", (RenderFragment)(template =>
            {
                template.OpenComponent<SfTooltip>(103);
                template.AddAttribute(104, "CssClass", "action");
                template.AddAttribute(105, "OpensOn", "Click");
                template.AddAttribute(106, "IsSticky", true);
                template.AddAttribute(107, "ShowTipPointer", false);
                template.AddAttribute(108, "Position", Syncfusion.Blazor.Popups.Position.BottomCenter);
                template.AddAttribute(109, "OffsetX", -180d);
                template.AddAttribute(110, "OffsetY", 20d);
                template.AddAttribute(111, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<TooltipTemplates>(112);
                    tooltip.AddAttribute(113, "Content", (RenderFragment)(content =>
                    {
                        content.OpenComponent<SfListView<ListItem>>(114);
                        content.AddAttribute(115, "DataSource", ViewService.Recommendations);
                        content.AddAttribute(116, "CssClass", "e-list-template");
                        content.AddAttribute(117, "Header", Resources.Labels.HeaderRecommendations.Value);
                        content.AddAttribute(118, "ShowHeader", true);
                        content.AddAttribute(119, "ChildContent", (RenderFragment)(list =>
                        {
                            list.OpenComponent<ListViewFieldSettings<ListItem>>(120);
                            // Key serves as each row's id and Value as its text; the row template
                            // below shows only the Value.
                            list.AddAttribute(121, "Id", "Key");
                            list.AddAttribute(122, "Text", "Value");
                            list.CloseComponent();

                            list.OpenComponent<ListViewTemplates<ListItem>>(123);
                            // Each row renders a fixed avatar span followed by the
                            // recommendation's text.
                            list.AddAttribute(124, "Template", (RenderFragment<ListItem>)(context => item =>
                            {
                                item.OpenElement(125, "div");
                                item.AddAttribute(126, "class", "e-list-wrapper e-list-avatar e-list-multi-line");
                                item.AddMarkupContent(127, "<span class=\"e-avatar widget-icon icon-small circle-icon\"></span>\r\n");
                                item.OpenElement(128, "span");
                                item.AddAttribute(129, "class", "e-list-content e-text-wrap item-title");
                                item.AddContent(130, context.Value);
                                item.CloseElement();
                                item.CloseElement();
                            }));
                            list.CloseComponent();
                        }));
                        content.CloseComponent();
                    }));
                    tooltip.CloseComponent();

                    tooltip.OpenComponent<SfButton>(131);
                    tooltip.AddAttribute(132, "CssClass", "e-outline");
                    tooltip.AddAttribute(133, "IsPrimary", true);
                    tooltip.AddAttribute(134, "HtmlAttributes", new Dictionary<string, object>() { { "title", Resources.Labels.ShowRecommendations } });
                    tooltip.AddAttribute(135, "ChildContent", (RenderFragment)(label =>
                    {
                        label.AddContent(136, Resources.Labels.HeaderRecommendations.Value);
                    }));
                    tooltip.CloseComponent();
                }));
                // The reference lets OnViewChanged close this popup when recommendations
                // disappear.
                template.AddComponentReferenceCapture(137, value => recommendationList = (SfTooltip)value);
                template.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds two separate items, password reset and logout, each visible only in the profile
        /// view.
        /// </summary>
        private void BuildProfileItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ToolbarItem>(140);
            builder.AddAttribute(141, "Visible", IsProfileView);
            builder.AddAttribute(142, "Template", (RenderFragment)(template =>
            {
                template.OpenComponent<SfButton>(143);
                template.AddAttribute(144, "CssClass", "e-flat");
                template.AddAttribute(145, "IconCss", "main-icon password-icon");
                template.AddAttribute(146, "HtmlAttributes", new Dictionary<string, object>() { { "title", Resources.Labels.ResetPassword } });
                template.AddAttribute(147, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPasswordReset));
                template.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<ToolbarItem>(150);
            builder.AddAttribute(151, "Visible", IsProfileView);
            builder.AddAttribute(152, "Template", (RenderFragment)(template =>
            {
                template.OpenComponent<SfButton>(153);
                template.AddAttribute(154, "CssClass", "e-flat");
                template.AddAttribute(155, "IconCss", "main-icon logout-icon");
                template.AddAttribute(156, "HtmlAttributes", new Dictionary<string, object>() { { "title", Resources.Labels.Logout } });
                template.AddAttribute(157, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnLogoutStarted));
                template.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
