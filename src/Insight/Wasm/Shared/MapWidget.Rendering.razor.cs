/*
 * Builds the map widget's markup by hand with RenderTreeBuilder: a GoogleMap component followed by
 * overlay panels. The panels hold reset, menu, pin, search, resize, map-type and analysis
 * controls, a tabbed view-filter menu, and hidden legend, message and toast areas. BuildRenderTree
 * reads component state to pick CSS classes, checked states and how many category dropdowns to
 * show. That state includes flags such as ShowingViewMenu and ShowingViewFilters, siteTier, the
 * filter fields and Metric. Each control is wired to a handler or a field setter on the same
 * partial class. Repeated rows come from small helpers that take a base sequence number and claim
 * a fixed block of numbers after it, so every caller must leave that block free.
 */
namespace DraveRa.Insight.Wasm.Shared
{
    #region Using Directives

    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using Microsoft.AspNetCore.Components; 
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.WebUtilities;
    using DraveRa.Core.Views.Map;
    using DraveRa.Core.Views.Map.Google;
    using Syncfusion.Blazor.Data;
    using Syncfusion.Blazor.DropDowns;
    using AutoMapper;
    using Syncfusion.Blazor.Charts;
    using OneOf;
    using System.Collections.Generic;
    using DraveRa.Core.Models.Insight;

    #endregion Using Directives

    public partial class MapWidget : ComponentBase, IDisposable
    {

        #region Protected Methods

        /// <summary>
        /// ComponentBase calls this on each render; every call emits the whole tree and Blazor
        /// diffs it against the previous one by sequence number, so each literal number and each
        /// helper's block must stay unique within its parent and the same from one render to the
        /// next.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A null PageContext counts as no parts access; this flag hides the part report button
            // and its divider and picks the search placeholder.
            bool partsAvailable = PageContext?.UserProfile.IsPartsAvailable ?? false;
            // Example: partsAvailable false gives "display: none;", true gives "display:
            // inline-block;".
            string partsDisplay = "display: " + (partsAvailable ? "inline-block" : "none") + ";";

            // Map
            builder.OpenComponent<GoogleMap>(0);
            builder.AddAttribute(1, "Id", "map");
            builder.AddAttribute(2, "Options", mapOptions);
            builder.AddAttribute(3, "Height", "100%");
            builder.AddAttribute(4, "Width", "100%");
            // The map reports initialization as a bool, which is forwarded unchanged to
            // OnAfterInitialized.
            builder.AddAttribute(5, "OnAfterInit", EventCallback.Factory.Create<bool>(this, args => OnAfterInitialized(args)));
            // The map field is assigned only once the component instance exists, so it is null
            // before the first render completes.
            builder.AddComponentReferenceCapture(6, value => map = (GoogleMap)value);
            builder.CloseComponent();
            builder.AddMarkupContent(7, "\r\n\r\n");

            // Main menu
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "map-control map-menu");
            // mapMenu receives this panel's DOM element after render; mapSize, mapType,
            // mapAnalysis, mapView, mapPlace and the hidden panels are captured the same way into
            // their own fields.
            builder.AddElementReferenceCapture(10, value => mapMenu = value);

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "menu-control menu-icon repeat-icon");
            builder.AddAttribute(13, "title", Resources.Labels.ResetMap);
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnViewReset));
            builder.CloseElement();
            builder.AddMarkupContent(15, "\r\n    <div class=\"divider-vertical\"></div>\r\n    ");

            builder.OpenElement(16, "div");
            // Example: ShowingViewMenu true yields "menu-control menu-icon hide-icon", false
            // yields "menu-control menu-icon show-icon".
            builder.AddAttribute(17, "class", "menu-control menu-icon " + (ShowingViewMenu ? "hide" : "show") + "-icon");
            builder.AddAttribute(18, "title", Resources.Labels.ViewMapMenu);
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnMenuToggled));
            builder.CloseElement();
            builder.AddMarkupContent(20, "\r\n    <div class=\"divider-vertical\"></div>\r\n    ");

            builder.OpenElement(21, "div");
            // " active" is appended while AddingSearchPin is set.
            builder.AddAttribute(22, "class", "menu-control menu-icon pushpin-icon" + (AddingSearchPin ? " active" : ""));
            builder.AddAttribute(23, "title", Resources.Labels.AddMapPin);
            // Bound to onmousedown rather than onclick, so OnPinAddStarted runs when the button is
            // pressed, not when it is released.
            builder.AddAttribute(24, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, OnPinAddStarted));
            builder.CloseElement();
            builder.AddMarkupContent(25, "\r\n    ");

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "menu-control");
            builder.OpenComponent<Syncfusion.Blazor.Inputs.SfTextBox>(28);
            // The placeholder follows the same parts flag, naming product search only when parts
            // are available.
            builder.AddAttribute(29, "Placeholder", partsAvailable ? Resources.Labels.SearchCompanyOrProduct.Value : Resources.Labels.SearchCompanyOnly.Value);
            builder.AddAttribute(30, "ShowClearButton", true);
            builder.AddAttribute(31, "Width", "250px");
            // ValueChange calls OnSearchTagsChanged, while the Value, ValueChanged and
            // ValueExpression trio below is the expanded form of a two-way bind that keeps
            // searchTags current.
            builder.AddAttribute(32, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.Inputs.ChangedEventArgs>(this, OnSearchTagsChanged));
            builder.AddAttribute(33, "Value", searchTags);
            builder.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => searchTags = value));
            builder.AddAttribute(35, "ValueExpression", (Expression<Func<string>>)(() => searchTags));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(36, "\r\n\r\n");

            // Size menu
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "map-control map-menu");
            builder.AddElementReferenceCapture(39, value => mapSize = value);
            builder.OpenElement(40, "div");
            // The icon and title switch on Metric.IsPrimaryView: maximize while primary, minimize
            // otherwise; OnViewResize handles both states.
            builder.AddAttribute(41, "class", "menu-control menu-icon " + (Metric.IsPrimaryView ? "maximize" : "minimize") + "-icon");
            builder.AddAttribute(42, "title", Metric.IsPrimaryView ? Resources.Labels.MaximizeMap.Value : Resources.Labels.MinimizeMap.Value);
            builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnViewResize));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(44, "\r\n\r\n");

            // Map type menu
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "map-control map-menu");
            builder.AddElementReferenceCapture(47, value => mapType = value);

            builder.OpenElement(48, "div");
            // The second button tests the negation of ShowingRoadMap, so exactly one of the two
            // carries " active".
            builder.AddAttribute(49, "class", "menu-control menu-text" + (ShowingRoadMap ? " active" : ""));
            builder.AddAttribute(50, "title", Resources.Labels.RoadMap);
            // Both buttons share OnViewType: true selects the road map, false the hybrid view.
            builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => OnViewType(true)));
            builder.AddContent(52, Resources.Labels.HeaderMap);
            builder.CloseElement();
            builder.AddMarkupContent(53, "\r\n    <div class=\"divider-vertical\"></div>\r\n    ");

            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "menu-control menu-text" + (!ShowingRoadMap ? " active" : ""));
            builder.AddAttribute(56, "title", Resources.Labels.HybridMap);
            builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => OnViewType(false)));
            builder.AddContent(58, Resources.Labels.HeaderHybrid);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(59, "\r\n\r\n");

            // Analysis menu
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "map-control map-menu");
            // This inline style is the same on every render, so the diff never rewrites it and
            // this panel's visibility is not driven from BuildRenderTree.
            builder.AddAttribute(62, "style", "display: none;");
            builder.AddElementReferenceCapture(63, value => mapAnalysis = value);

            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "menu-control menu-icon site-icon");
            builder.AddAttribute(66, "title", Resources.Labels.OpenSiteReport);
            builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSiteReported));
            builder.CloseElement();
            builder.AddMarkupContent(68, "\r\n    <div class=\"divider-vertical\"></div>\r\n    ");

            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "menu-control menu-icon part-icon");
            // The part report button and the divider after it both take partsDisplay, so they
            // appear or vanish together.
            builder.AddAttribute(71, "style", partsDisplay);
            builder.AddAttribute(72, "title", Resources.Labels.OpenPartReport);
            builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPartReported));
            builder.CloseElement();
            builder.AddMarkupContent(74, "\r\n    ");

            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "divider-vertical");
            builder.AddAttribute(77, "style", partsDisplay);
            builder.CloseElement();
            builder.AddMarkupContent(78, "\r\n    ");

            builder.OpenElement(79, "div");
            // " active" reflects ShowingProximity, the state OnProximityToggled changes.
            builder.AddAttribute(80, "class", "menu-control menu-icon subtier-icon" + (ShowingProximity ? " active" : ""));
            builder.AddAttribute(81, "title", Resources.Labels.ShowSiteSubtier);
            builder.AddAttribute(82, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnProximityToggled));
            builder.CloseElement();
            builder.AddMarkupContent(83, "\r\n    <div class=\"divider-vertical\"></div>\r\n    ");

            builder.OpenElement(84, "div");
            builder.AddAttribute(85, "class", "menu-control menu-icon dashboard-icon");
            builder.AddAttribute(86, "title", Resources.Labels.AnalyzeGeoRisks);
            builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRiskAnalyzed));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(88, "\r\n\r\n");

            // View filters menu
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "map-control map-menu");
            // Like the analysis panel, the style is constant across renders and is not what
            // toggles this menu.
            builder.AddAttribute(91, "style", "display: none;");
            builder.AddElementReferenceCapture(92, value => mapView = value);

            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "menu-container");

            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "marker-tool e-icons e-tooltip-close");
            builder.AddAttribute(97, "title", Resources.Labels.CloseMapMenu);
            // The close button reuses OnMenuToggled, the same handler as the show/hide icon in the
            // main menu.
            builder.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnMenuToggled));
            builder.CloseElement();
            builder.AddMarkupContent(99, "\r\n        ");

            // Tab clicks only ever expand the filter area: when ShowingViewFilters is already true
            // the callback does nothing, so switching tabs never collapses it.
            EventCallback<MouseEventArgs> onTabClicked = EventCallback.Factory.Create<MouseEventArgs>(this, args =>
            {
                if (!ShowingViewFilters)
                {
                    OnMenuFiltersToggled(args);
                }
            });

            builder.OpenElement(100, "ul");
            builder.AddAttribute(101, "class", "tabs");
            // AddTab claims 12 numbers, so this tab uses 102–113, the whitespace 114, and the
            // second tab 115–126, with 127 after it; this first item starts with "active", paired
            // with view-tabs-1 below.
            AddTab(builder, 102, onTabClicked, "tab-item active", "tabView1", "#view-tabs-1", Resources.Labels.HeaderIcons);
            builder.AddMarkupContent(114, "\r\n            ");
            AddTab(builder, 115, onTabClicked, "tab-item", "tabView2", "#view-tabs-2", Resources.Labels.HeaderSites);
            builder.CloseElement();
            builder.AddMarkupContent(127, "\r\n        ");

            builder.OpenElement(128, "div");
            // An empty class while filters are shown and "hidden" otherwise; this wrapper holds
            // both tab panels.
            builder.AddAttribute(129, "class", ShowingViewFilters ? string.Empty : "hidden");

            // Icons tab
            builder.OpenElement(130, "div");
            builder.AddAttribute(131, "id", "view-tabs-1");
            builder.AddAttribute(132, "class", "tab-panel active");
            builder.OpenElement(133, "fieldset");

            // AddFilterToggle claims 13 numbers: this row takes 134–146 and the whitespace 147.
            AddFilterToggle(builder, 134, ViewSitesWithDisaster, value => ViewSitesWithDisaster = value, "widget-icon icon-medium map-incidents", Resources.Labels.ViewSitesWithDisaster);
            builder.AddMarkupContent(147, "\r\n                    ");

            // This row is built inline rather than through AddFilterToggle and puts the icon label
            // before the checkbox; its checkbox takes 156–160 and the checkmark markup 161.
            builder.OpenElement(148, "div");
            builder.OpenElement(149, "label");
            builder.AddAttribute(150, "class", "toggle");
            builder.OpenElement(151, "span");
            builder.AddAttribute(152, "class", "widget-icon icon-medium map-incidents");
            builder.OpenElement(153, "span");
            builder.AddContent(154, Resources.Labels.ViewSitesNoDisaster);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(155, "\r\n                            ");
            AddCheckbox(builder, 156, ViewSitesNoDisaster, value => ViewSitesNoDisaster = value);
            builder.AddMarkupContent(161, "\r\n                            <span class=\"checkmark\"></span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(162, "\r\n                    ");

            AddFilterToggle(builder, 163, ViewHistoricalDisaster, value => ViewHistoricalDisaster = value, "widget-icon icon-medium map-incidents", Resources.Labels.ViewHistoricalDisaster);
            builder.AddMarkupContent(176, "\r\n                    ");
            // The footprint row was added after the others, so its numbers follow the last ones used.
            AddFilterToggle(builder, 388, ViewGeopoliticalFootprint, value => ViewGeopoliticalFootprint = value, "widget-icon icon-medium map-geopolitical", Resources.Labels.ViewGeopoliticalFootprint);
            // The footprint row above spans 388–400 and this whitespace 401, numbers unused by any
            // other element here, the highest of which are the hidden panels' 374–387.
            builder.AddMarkupContent(401, "\r\n                    ");
            // The conflicts row takes 177–189 and its whitespace 190; the shippings row takes
            // 191–203, and 204 follows the panel.
            AddFilterToggle(builder, 177, ViewEntityConflicts, value => ViewEntityConflicts = value, "widget-icon icon-medium entity-cnf", Resources.Labels.ViewEntityConflicts);
            builder.AddMarkupContent(190, "\r\n                    ");
            AddFilterToggle(builder, 191, ViewEntityShippings, value => ViewEntityShippings = value, "widget-icon icon-medium entity-shp", Resources.Labels.ViewEntityShippings);

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(204, "\r\n            ");

            // Sites tab
            builder.OpenElement(205, "div");
            builder.AddAttribute(206, "id", "view-tabs-2");
            builder.AddAttribute(207, "class", "tab-panel");
            builder.OpenElement(208, "fieldset");

            builder.OpenElement(209, "div");
            builder.AddAttribute(210, "class", "menu-control");
            builder.OpenElement(211, "label");
            // The "Location" caption is literal markup, unlike its neighbours, which come from
            // resource labels.
            builder.AddMarkupContent(212, "<span>Location</span>\r\n                            ");
            builder.OpenElement(213, "input");
            builder.AddAttribute(214, "type", "text");
            builder.AddAttribute(215, "class", "native");
            builder.AddAttribute(216, "autocomplete", "off");
            builder.AddAttribute(217, "size", "50");
            builder.AddAttribute(218, "placeholder", Resources.Labels.SearchPlace);
            // Focusing the place box calls OnPlaceInit; the text itself travels through
            // searchPlace.
            builder.AddAttribute(219, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, OnPlaceInit));
            // value and onchange together form a two-way binding: the field is formatted into the
            // attribute, and onchange writes the browser's text back into searchPlace.
            builder.AddAttribute(220, "value", BindConverter.FormatValue(searchPlace));
            builder.AddAttribute(221, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => searchPlace = value, searchPlace));
            // Tells the renderer the browser itself changes value, so the next diff compares
            // against what the user typed.
            builder.SetUpdatesAttributeName("value");
            builder.AddElementReferenceCapture(222, value => mapPlace = value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(223, "\r\n                    ");

            builder.OpenElement(224, "div");
            builder.AddAttribute(225, "class", "menu-radiogroup");
            // AddTierRadio claims 10 numbers: 226–235, 237–246 and 248–257, with whitespace at 236
            // and 247; siteTier null, false and true check All tiers, Direct and Subtier
            // respectively.
            AddTierRadio(builder, 226, "<span>All tiers</span>\r\n                            ", !siteTier.HasValue, null);
            builder.AddMarkupContent(236, "\r\n                        ");
            AddTierRadio(builder, 237, "<span>Direct</span>\r\n                            ", siteTier == false, false);
            builder.AddMarkupContent(247, "\r\n                        ");
            AddTierRadio(builder, 248, "<span>Subtier</span>\r\n                            ", siteTier == true, true);
            builder.CloseElement();

            // The measure count decides how many category dropdowns appear, up to three, in index
            // order; for example, two measures show the first two dropdowns and skip the third.
            int measureCount = Metric.Measures.Count();
            if (measureCount > 0)
            {
                // Each dropdown gets its Metric.ValuesN mapped to SiteFilter items through the
                // AutoMapper instance on DataService, plus setter and getter lambdas for its own
                // selection field; the blocks are 35 numbers each: 258–292, 293–327 and 328–362.
                AddCategoryFilter(builder, 258, 0, DataService.Mapper.Map<IEnumerable<SiteFilter>>(Metric.Values1),
                    filterCategory1, value => filterCategory1 = value, () => filterCategory1);
            }
            if (measureCount > 1)
            {
                AddCategoryFilter(builder, 293, 1, DataService.Mapper.Map<IEnumerable<SiteFilter>>(Metric.Values2),
                    filterCategory2, value => filterCategory2 = value, () => filterCategory2);
            }
            if (measureCount > 2)
            {
                AddCategoryFilter(builder, 328, 2, DataService.Mapper.Map<IEnumerable<SiteFilter>>(Metric.Values3),
                    filterCategory3, value => filterCategory3 = value, () => filterCategory3);
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(363, "\r\n        ");

            builder.OpenElement(364, "div");
            // The collapse and expand buttons test ShowingViewFilters in opposite ways, so one is
            // visible at a time, and both call OnMenuFiltersToggled.
            builder.AddAttribute(365, "class", "marker-menu e-icons e-tooltip-collapse" + (ShowingViewFilters ? string.Empty : " hidden"));
            builder.AddAttribute(366, "title", Resources.Labels.CollapseMapMenu);
            builder.AddAttribute(367, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnMenuFiltersToggled));
            builder.CloseElement();
            builder.AddMarkupContent(368, "\r\n        ");

            builder.OpenElement(369, "div");
            builder.AddAttribute(370, "class", "marker-menu e-icons e-tooltip-expand" + (!ShowingViewFilters ? string.Empty : " hidden"));
            builder.AddAttribute(371, "title", Resources.Labels.ExpandMapMenu);
            builder.AddAttribute(372, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnMenuFiltersToggled));
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(373, "\r\n\r\n");

            // Legend, message and toast areas
            AddHiddenPanel(builder, 374, "map-control map-legend", value => mapLegend = value);
            builder.AddMarkupContent(378, "\r\n");
            AddHiddenPanel(builder, 379, "map-control map-message", value => mapMessage = value);
            builder.AddMarkupContent(383, "\r\n");
            AddHiddenPanel(builder, 384, "map-control map-toast", value => mapToast = value);
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Emits a list item whose Blazor onclick runs the shared callback, wrapping a link whose
        /// href points at a panel id and which carries its own inline script handler; it claims
        /// sequence through sequence+11.
        /// </summary>
        private static void AddTab(RenderTreeBuilder builder, int sequence, EventCallback<MouseEventArgs> onClick,
            string itemClass, string id, string href, object title)
        {
            builder.OpenElement(sequence, "li");
            builder.AddAttribute(sequence + 1, "onclick", onClick);
            builder.OpenElement(sequence + 2, "div");
            builder.AddAttribute(sequence + 3, "class", itemClass);
            builder.OpenElement(sequence + 4, "a");
            builder.AddAttribute(sequence + 5, "id", id);
            builder.AddAttribute(sequence + 6, "href", href);
            builder.AddAttribute(sequence + 7, "target", "_self");
            // A plain string attribute, so the browser runs it as inline JavaScript instead of
            // Blazor handling it; a false return from the handler cancels the link's default
            // navigation.
            builder.AddAttribute(sequence + 8, "onclick", "return WasmUiHelper.clickTab(this);");
            builder.OpenElement(sequence + 9, "p");
            builder.OpenElement(sequence + 10, "span");
            builder.AddContent(sequence + 11, title);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders a checkbox bound to a bool: checked comes from value, and CreateBinder converts
        /// the change event back to a bool and passes it to setValue; it claims sequence through
        /// sequence+4.
        /// </summary>
        private void AddCheckbox(RenderTreeBuilder builder, int sequence, bool value, Action<bool> setValue)
        {
            builder.OpenElement(sequence, "input");
            builder.AddAttribute(sequence + 1, "type", "checkbox");
            builder.AddAttribute(sequence + 2, "autocomplete", "off");
            builder.AddAttribute(sequence + 3, "checked", BindConverter.FormatValue(value));
            builder.AddAttribute(sequence + 4, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
            // Marks checked as changed by the browser, so the next diff sees the user's click
            // instead of the stale rendered value.
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();
        }

        /// <summary>
        /// One filter row: a toggle label holding a checkbox, a checkmark span and an icon span
        /// with the label text. It claims 13 numbers, and the nested checkbox occupies +3 to +7,
        /// which is why the markup starts at +8.
        /// </summary>
        private void AddFilterToggle(RenderTreeBuilder builder, int sequence, bool value, Action<bool> setValue,
            string iconClass, object label)
        {
            builder.OpenElement(sequence, "div");
            builder.OpenElement(sequence + 1, "label");
            builder.AddAttribute(sequence + 2, "class", "toggle");
            AddCheckbox(builder, sequence + 3, value, setValue);
            builder.AddMarkupContent(sequence + 8, "\r\n                            <span class=\"checkmark\"></span>\r\n                            ");
            builder.OpenElement(sequence + 9, "span");
            builder.AddAttribute(sequence + 10, "class", iconClass);
            builder.OpenElement(sequence + 11, "span");
            builder.AddContent(sequence + 12, label);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// A radio in the shared "tier" group, so the browser keeps one checked; onchange ignores
        /// the event args and sends the captured tier (null, false or true) to OnFilterTierChanged.
        /// It claims sequence through sequence+9.
        /// </summary>
        private void AddTierRadio(RenderTreeBuilder builder, int sequence, string caption, bool isChecked, bool? tier)
        {
            builder.OpenElement(sequence, "label");
            builder.AddAttribute(sequence + 1, "class", "toggle");
            builder.AddMarkupContent(sequence + 2, caption);
            builder.OpenElement(sequence + 3, "input");
            builder.AddAttribute(sequence + 4, "type", "radio");
            builder.AddAttribute(sequence + 5, "name", "tier");
            builder.AddAttribute(sequence + 6, "autocomplete", "off");
            builder.AddAttribute(sequence + 7, "checked", isChecked);
            builder.AddAttribute(sequence + 8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, args => OnFilterTierChanged(tier)));
            builder.CloseElement();
            builder.AddMarkupContent(sequence + 9, "\r\n                            <span class=\"radiomark\"></span>");
            builder.CloseElement();
        }

        /// <summary>
        /// Builds a labelled checkbox multi-select for one measure; Value, ValueChanged and
        /// ValueExpression form a two-way bind of the caller's int array. It claims sequence
        /// through sequence+34, counting numbers used inside the nested fragments.
        /// </summary>
        private void AddCategoryFilter(RenderTreeBuilder builder, int sequence, int measureIndex, IEnumerable<SiteFilter> values,
            int[] selected, Action<int[]> setSelected, Expression<Func<int[]>> selectedExpression)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "menu-control");
            builder.OpenElement(sequence + 2, "label");
            builder.OpenElement(sequence + 3, "span");
            // ElementAt needs measureIndex below the measure count, which the callers' count
            // checks guarantee.
            builder.AddContent(sequence + 4, Metric.Measures.ElementAt(measureIndex).Title);
            builder.CloseElement();
            builder.AddMarkupContent(sequence + 5, "\r\n                                    ");

            builder.OpenComponent<SfMultiSelect<int[], SiteFilter>>(sequence + 6);
            builder.AddAttribute(sequence + 7, "Mode", VisualMode.CheckBox);
            builder.AddAttribute(sequence + 8, "AllowFiltering", false);
            builder.AddAttribute(sequence + 9, "EnableCloseOnSelect", false);
            builder.AddAttribute(sequence + 10, "EnableChangeOnBlur", false);
            builder.AddAttribute(sequence + 11, "EnableSelectionOrder", false);
            builder.AddAttribute(sequence + 12, "ShowClearButton", false);
            builder.AddAttribute(sequence + 13, "ShowDropDownIcon", true);
            builder.AddAttribute(sequence + 14, "ShowSelectAll", true);
            builder.AddAttribute(sequence + 15, "Placeholder", Resources.Labels.SelectCategory.Value);
            builder.AddAttribute(sequence + 16, "FilterBarPlaceholder", Resources.Labels.SearchCategory.Value);
            builder.AddAttribute(sequence + 17, "PopupHeight", "200px");
            builder.AddAttribute(sequence + 18, "Width", "250px");
            builder.AddAttribute(sequence + 19, "Value", selected);
            builder.AddAttribute(sequence + 20, "ValueChanged", EventCallback.Factory.Create<int[]>(this, setSelected));
            builder.AddAttribute(sequence + 21, "ValueExpression", selectedExpression);
            // The child fragments run later on their own builders but number from the same base,
            // so they stay inside the reserved block.
            builder.AddAttribute(sequence + 22, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<SfDataManager>(sequence + 23);
                // CustomAdaptor sends data reads to the nested SiteFilterAdaptor, which is given
                // the mapped values as Items.
                content.AddAttribute(sequence + 24, "Adaptor", Syncfusion.Blazor.Adaptors.CustomAdaptor);
                content.AddAttribute(sequence + 25, "ChildContent", (RenderFragment)(adaptor =>
                {
                    adaptor.OpenComponent<Adaptors.SiteFilterAdaptor>(sequence + 26);
                    adaptor.AddAttribute(sequence + 27, "Items", values);
                    adaptor.CloseComponent();
                }));
                content.CloseComponent();
                content.AddMarkupContent(sequence + 28, "\r\n                                        ");

                content.OpenComponent<MultiSelectFieldSettings>(sequence + 29);
                // Display text and stored value come from SiteFilter's Name and Value members.
                content.AddAttribute(sequence + 30, "Text", "Name");
                content.AddAttribute(sequence + 31, "Value", "Value");
                content.CloseComponent();
                content.AddMarkupContent(sequence + 32, "\r\n                                        ");

                content.OpenComponent<MultiSelectEvents<int[], SiteFilter>>(sequence + 33);
                // Every category dropdown reports to the one OnFilterCategoryChanged handler,
                // separately from ValueChanged, which only stores the selection.
                content.AddAttribute(sequence + 34, "ValueChange", EventCallback.Factory.Create<MultiSelectChangeEventArgs<int[]>>(this, OnFilterCategoryChanged));
                content.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// An empty div with an inline display none, used for the legend, message and toast;
        /// capture stores its element in the caller's field. It claims sequence through sequence+3.
        /// </summary>
        private static void AddHiddenPanel(RenderTreeBuilder builder, int sequence, string cssClass, Action<ElementReference> capture)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.AddAttribute(sequence + 2, "style", "display: none;");
            builder.AddElementReferenceCapture(sequence + 3, capture);
            builder.CloseElement();
        }

        #endregion Private Methods

    }
}
