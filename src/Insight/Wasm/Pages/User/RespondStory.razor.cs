/*
 * Renders the authenticated /news dashboard page by hand with RenderTreeBuilder: a spotlight list
 * across the top and two story grids below it, one for company stories and one for general
 * stories. OnInitializedAsync picks three metrics from the dashboard by id. It then fetches
 * last-quarter spotlight stories once into memory for the list view. One builder method,
 * parameterized by StoryGroup, produces both grids; each loads its rows through a StoryAdaptor
 * given its group and stores a reference to itself in a field. Search, refresh and row-update
 * callbacks find the right grid at event time through TableOf. When the user profile lacks the
 * crises feature, only a message box is rendered.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Layouts;
using Syncfusion.Blazor.Lists;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using DraveRa.Core;
using DraveRa.Core.Models.Insight;
using DraveRa.Insight.Wasm.Shared;
using DraveRa.Insight.Wasm.Shared.Adaptors;
using DraveRa.Insight.Wasm.Shared.Layouts;

namespace DraveRa.Insight.Wasm.Pages.User
{
    /// <summary>
    /// Access needs an authorized user; the page is hosted in DashboardLayout. dashboard,
    /// DataService, ViewService, PageContext and JsRuntime are used below but not declared in this
    /// class.
    /// </summary>
    [Authorize]
    [Layout(typeof (DashboardLayout))]
    [Route("/news")]
    public class RespondStory : DashboardPage
    {
        /// <summary>
        /// Starts as an empty Metric so the field is never null; OnInitializedAsync replaces it
        /// with the dashboard's entry before its first await, so headers read the real title.
        /// </summary>
        private Metric spotlightMetric = new Metric();

        private Metric companyMetric = new Metric();

        private Metric generalMetric = new Metric();

        /// <summary>
        /// Set by the component reference capture in BuildStoryPanel and stays null until that grid
        /// has rendered, which is why every use goes through the null-conditional operator.
        /// </summary>
        private SfGrid<Story> companyTable;

        private SfGrid<Story> generalTable;

        /// <summary>
        /// Empty until the spotlight fetch completes, so the list view first renders with no items
        /// and fills in on the re-render after the await.
        /// </summary>
        private IEnumerable<Story> spotlightData = Enumerable.Empty<Story>();

        protected override async Task OnInitializedAsync()
        {
            base.OnInitialized();
            // First throws InvalidOperationException if the dashboard has no metric with this id,
            // so all three ids must exist.
            spotlightMetric = dashboard.Metrics.First(v => v.Id == "spotlight");
            companyMetric = dashboard.Metrics.First(v => v.Id == "company");
            generalMetric = dashboard.Metrics.First(v => v.Id == "general");
            ViewService.SearchPlaceholder = dashboard.SearchPlaceholder;
            
            // Empty search text with the last-quarter interval; only its Text and the interval's
            // start and end dates are passed on.
            var criteria = new SearchCriteria(string.Empty, Core.DateInterval.LastQuarter);
            // Spotlight stories are fetched here once, unlike the company and general grids, which
            // query through their adaptors.
            var result = await DataService.GetStoryByGroup(StoryGroup.Spotlight, criteria.Text, criteria.Interval.StartDate, criteria.Interval.EndDate);
            spotlightData = DataService.Mapper.Map<IEnumerable<Story>>(result);
        }

        protected override void OnParametersSet()
        {
            // Re-evaluated whenever parameters are set; BuildRenderTree reads this flag to choose
            // between the message box and the dashboard.
            ViewService.IsNoFeature = !PageContext.UserProfile.IsCrisesFeatureAvailable;
        }

        /// <summary>
        /// Asks the grid to query its data again through its adaptor; a grid that has not rendered
        /// yet is null and the call is skipped.
        /// </summary>
        protected void OnRefreshStarted(Metric metric, SfGrid<Story> sender)
        {
            sender?.Refresh();
        }

        private async Task OnSearchChanged(SfGrid<Story> sender, ChangedEventArgs args)
        {
            // Awaiting a null Task would throw, so a missing grid falls back to an already
            // completed task. Each text box value change runs a grid search with the new text.
            await (sender?.SearchAsync(args.Value) ?? Task.CompletedTask);
        }

        /// <summary>
        /// Runs once per cell as the grid renders. In the Severity column, 1, 2 and 3 map to the
        /// High, Medium and Low palette colours. The text colour is set equal to the background, so
        /// the number is hidden inside a solid block. Any other severity leaves the cell unstyled.
        /// Example: Severity 2 gives both colours from Medium.
        /// </summary>
        private void OnCustomizedCell(QueryCellInfoEventArgs<Story> args)
        {
            if (args.Column.Field == "Severity")
            {
                if (args.Data.Severity == 1)
                    args.Cell.AddStyle(new[] { $"background-color:{Resources.Palette.High.Value}", $"color:{Resources.Palette.High.Value}" });
                else if (args.Data.Severity == 2)
                    args.Cell.AddStyle(new[] { $"background-color:{Resources.Palette.Medium.Value}", $"color:{Resources.Palette.Medium.Value}" });
                else if (args.Data.Severity == 3)
                    args.Cell.AddStyle(new[] { $"background-color:{Resources.Palette.Low.Value}", $"color:{Resources.Palette.Low.Value}" });
            }
            // Only a story explicitly marked not relevant (IsRelevant false) gets a High-based
            // background on its date and title; a null IsRelevant is left unstyled.
            if (args.Column.Field == "CreatedOnLabel" || args.Column.Field == "Title")
            {
                if (args.Data.IsRelevant.HasValue && !args.Data.IsRelevant.Value)
                    args.Cell.AddStyle(new[] { $"background-color:{Resources.Palette.High.Value}10" });
            }
        }

        /// <summary>
        /// Clicking a title can pass a null story when the cell context was not a Story; that case
        /// does nothing. Otherwise the browser helper is asked to open the story's link.
        /// </summary>
        private async Task OnStoryShown(Story story)
        {
            if (story == null)
                return;
            await JsRuntime.InvokeVoidAsync("WasmUiHelper.openLink", story.Link);
        }

        /// <summary>
        /// Replaces the row whose primary key (the hidden Id column) equals story.Id with the
        /// changed story, updating it in place without reloading the grid.
        /// </summary>
        private async Task OnStoryUpdated(SfGrid<Story> sender, Story story)
        {
            await (sender?.SetRowDataAsync(story.Id, story) ?? Task.CompletedTask);
        }

        /// <summary>
        /// Sequence numbers are fixed per call site so the renderer can match frames between
        /// renders; each open or attribute call keeps its own number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Without the feature, the message box is the whole output and the dashboard layout
            // below is never built.
            if (ViewService.IsNoFeature)
            {
                builder.OpenComponent<Shared.MessageBox>(0);
                builder.AddAttribute(1, "IsDashboardMode", true);
                builder.AddAttribute(2, "Message", Resources.Messages.NotGranted.Value);
                builder.AddAttribute(3, "Text", Resources.Messages.NoFeature.Value);
                builder.CloseComponent();
                return;
            }

            // The fragment runs when SfDashboardLayout renders its child content, not at this
            // point.
            RenderFragment panels = panelsBuilder =>
            {
                panelsBuilder.OpenComponent<DashboardLayoutPanels>(12);
                panelsBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(panelBuilder =>
                {
                    // The spotlight panel is built first, then company and general. Each panel
                    // sets its own row and column, so placement comes from those values.
                    BuildSpotlightPanel(panelBuilder);
                    BuildStoryPanel(panelBuilder, StoryGroup.Company);
                    BuildStoryPanel(panelBuilder, StoryGroup.General);
                }));
                panelsBuilder.CloseComponent();
            };

            // The layout is fixed: no resizing, dragging or floating. It has 22 square cells per
            // row (aspect ratio 1) with 15-pixel spacing. Spotlight spans 20 columns by 6 rows
            // from the top-left. The two story panels each span 10 by 5 from row 6, at columns 0
            // and 10.
            builder.OpenComponent<SfDashboardLayout>(4);
            builder.AddAttribute(5, "AllowResizing", false);
            builder.AddAttribute(6, "AllowDragging", false);
            builder.AddAttribute(7, "AllowFloating", false);
            builder.AddAttribute(8, "CellSpacing", new double[] { 15, 15 });
            builder.AddAttribute(9, "CellAspectRatio", 1d);
            builder.AddAttribute(10, "Columns", 22);
            builder.AddAttribute(11, "ChildContent", panels);
            builder.CloseComponent();
        }

        private void BuildSpotlightPanel(RenderTreeBuilder builder)
        {
            // The spotlight header shows the metric title with export hidden.
            RenderFragment header = headerBuilder =>
            {
                headerBuilder.OpenComponent<MetricToolbar>(21);
                headerBuilder.AddAttribute(22, "Title", spotlightMetric.Title);
                headerBuilder.AddAttribute(23, "IsExportShown", false);
                headerBuilder.CloseComponent();
            };

            // Each list item renders a StorySpotlight for one story, sharing the page's dashboard.
            RenderFragment<Story> itemTemplate = story => itemBuilder =>
            {
                itemBuilder.OpenComponent<StorySpotlight>(37);
                itemBuilder.AddAttribute(38, "Dashboard", dashboard);
                itemBuilder.AddAttribute(39, "Story", story);
                itemBuilder.CloseComponent();
            };

            RenderFragment listContent = listBuilder =>
            {
                // Maps the list view's Id and Text fields to the Story Id and Name properties.
                listBuilder.OpenComponent<ListViewFieldSettings<Story>>(31);
                listBuilder.AddAttribute(32, "Id", "Id");
                listBuilder.AddAttribute(33, "Text", "Name");
                listBuilder.CloseComponent();
                listBuilder.OpenComponent<ListViewTemplates<Story>>(35);
                listBuilder.AddAttribute(36, "Template", itemTemplate);
                listBuilder.CloseComponent();
            };

            RenderFragment content = contentBuilder =>
            {
                contentBuilder.OpenComponent<SfListView<Story>>(25);
                // spotlightData is read each time this fragment runs, so the re-render after the
                // fetch passes the loaded stories.
                contentBuilder.AddAttribute(26, "DataSource", spotlightData);
                contentBuilder.AddAttribute(27, "CssClass", "e-list-template");
                contentBuilder.AddAttribute(28, "ShowHeader", false);
                contentBuilder.AddAttribute(29, "Height", "100%");
                contentBuilder.AddAttribute(30, "ChildContent", listContent);
                contentBuilder.CloseComponent();
            };

            builder.OpenComponent<DashboardLayoutPanel>(14);
            builder.AddAttribute(15, "Row", 0);
            builder.AddAttribute(16, "Column", 0);
            builder.AddAttribute(17, "SizeX", 20);
            builder.AddAttribute(18, "SizeY", 6);
            builder.AddAttribute(19, "CssClass", "summary");
            builder.AddAttribute(20, "HeaderTemplate", header);
            builder.AddAttribute(24, "ContentTemplate", content);
            builder.CloseComponent();
        }

        private void BuildStoryPanel(RenderTreeBuilder builder, StoryGroup group)
        {
            // Any group other than Company is treated as general for the metric, placeholder,
            // empty message, tooltip side and captured field.
            var isCompany = group == StoryGroup.Company;
            var metric = isCompany ? companyMetric : generalMetric;
            var placeholder = isCompany ? Resources.Labels.SearchCompanyStory.Value : Resources.Labels.SearchGeneralStory.Value;
            // The company panel sits in the left column and opens its tooltips to the right; the
            // general panel sits on the right and opens them to the left.
            var tooltipPosition = isCompany ? Syncfusion.Blazor.Popups.Position.RightCenter : Syncfusion.Blazor.Popups.Position.LeftCenter;

            RenderFragment header = headerBuilder =>
            {
                headerBuilder.OpenComponent<MetricToolbar>(48);
                headerBuilder.AddAttribute(49, "Title", metric.Title);
                headerBuilder.AddAttribute(50, "IsExportShown", false);
                headerBuilder.AddAttribute(51, "IsRefreshShown", false);
                // The grid is looked up through TableOf when the event fires, not when the
                // fragment is built, because the reference field may still be null at build time.
                headerBuilder.AddAttribute(52, "RefreshStarted", EventCallback.Factory.Create(this, () => OnRefreshStarted(MetricOf(group), TableOf(group))));
                headerBuilder.CloseComponent();
            };

            RenderFragment searchBox = searchBuilder =>
            {
                searchBuilder.OpenComponent<SfTextBox>(71);
                searchBuilder.AddAttribute(72, "Placeholder", placeholder);
                searchBuilder.AddAttribute(73, "ShowClearButton", true);
                searchBuilder.AddAttribute(74, "Width", "300px");
                searchBuilder.AddAttribute(75, "ValueChange", EventCallback.Factory.Create<ChangedEventArgs>(this, args => OnSearchChanged(TableOf(group), args)));
                searchBuilder.CloseComponent();
            };

            RenderFragment toolbarItems = itemsBuilder =>
            {
                itemsBuilder.OpenComponent<ToolbarItems>(65);
                itemsBuilder.AddAttribute(66, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<ToolbarItem>(67);
                    itemBuilder.AddAttribute(68, "Type", Syncfusion.Blazor.Navigations.ItemType.Input);
                    itemBuilder.AddAttribute(69, "Align", Syncfusion.Blazor.Navigations.ItemAlign.Left);
                    itemBuilder.AddAttribute(70, "Template", searchBox);
                    itemBuilder.CloseComponent();
                }));
                itemsBuilder.CloseComponent();
            };

            // The SfDataManager uses the CustomAdaptor mode and hosts a StoryAdaptor bound to this
            // panel's group, which supplies the grid's rows.
            RenderFragment adaptor = adaptorBuilder =>
            {
                adaptorBuilder.OpenComponent<StoryAdaptor>(80);
                adaptorBuilder.AddAttribute(81, "Group", group);
                adaptorBuilder.CloseComponent();
            };

            // Shown when the adaptor returns no rows, with a message specific to the group.
            RenderFragment<EmptyRecordTemplateContext> emptyRecord = _ => emptyBuilder =>
            {
                emptyBuilder.OpenElement(88, "span");
                if (isCompany)
                    emptyBuilder.AddContent(89, Resources.Messages.NoCompanyNews);
                else
                    emptyBuilder.AddContent(89, Resources.Messages.NoGeneralNews);
                emptyBuilder.CloseElement();
            };

            RenderFragment<object> titleTemplate = context => cellBuilder =>
            {
                // The cell context arrives as object; a non-Story context leaves story null, so Id
                // and Title pass null on.
                var story = context as Story;

                // The tooltip body holds a StoryAction for this story's Id. When it reports a
                // changed story, that row is replaced in this panel's grid.
                RenderFragment actionContent = actionBuilder =>
                {
                    actionBuilder.OpenComponent<StoryAction>(125);
                    actionBuilder.AddAttribute(126, "Dashboard", dashboard);
                    actionBuilder.AddAttribute(127, "Id", story?.Id);
                    actionBuilder.AddAttribute(128, "StoryChanged", EventCallback.Factory.Create<Story>(this, changed => OnStoryUpdated(TableOf(group), changed)));
                    actionBuilder.CloseComponent();
                };

                // TooltipTemplates supplies the popup content, and the span that follows is the
                // hover target. It shows the title at the dashboard's value font size and opens
                // the link on click.
                RenderFragment tooltipContent = tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<TooltipTemplates>(123);
                    tooltipBuilder.AddAttribute(124, "Content", actionContent);
                    tooltipBuilder.CloseComponent();
                    tooltipBuilder.OpenElement(130, "span");
                    tooltipBuilder.AddAttribute(131, "class", "item-action");
                    tooltipBuilder.AddAttribute(132, "style", $"font-size:{dashboard.ValueSize};");
                    tooltipBuilder.AddAttribute(135, "onclick", EventCallback.Factory.Create(this, () => OnStoryShown(story)));
                    tooltipBuilder.AddContent(133, story?.Title);
                    tooltipBuilder.CloseElement();
                };

                // The tooltip opens on hover after 100 ms and closes 500 ms after the pointer
                // leaves. It is offset 50 pixels vertically and shows no pointer.
                cellBuilder.OpenComponent<SfTooltip>(113);
                cellBuilder.AddAttribute(114, "CssClass", "action");
                cellBuilder.AddAttribute(115, "OpensOn", "Hover");
                cellBuilder.AddAttribute(116, "IsSticky", false);
                cellBuilder.AddAttribute(117, "OpenDelay", 100d);
                cellBuilder.AddAttribute(118, "CloseDelay", 500d);
                cellBuilder.AddAttribute(119, "OffsetY", 50d);
                cellBuilder.AddAttribute(120, "ShowTipPointer", false);
                cellBuilder.AddAttribute(121, "Position", tooltipPosition);
                cellBuilder.AddAttribute(122, "ChildContent", tooltipContent);
                cellBuilder.CloseComponent();
            };

            // Id is a hidden primary key that SetRowDataAsync relies on to find rows. Severity,
            // date label and title are the visible columns, and the title uses the tooltip
            // template above.
            RenderFragment columns = columnBuilder =>
            {
                columnBuilder.OpenComponent<GridColumn>(93);
                columnBuilder.AddAttribute(94, "Field", "Id");
                columnBuilder.AddAttribute(95, "IsPrimaryKey", true);
                columnBuilder.AddAttribute(96, "Visible", false);
                columnBuilder.CloseComponent();
                columnBuilder.OpenComponent<GridColumn>(98);
                columnBuilder.AddAttribute(99, "Field", "Severity");
                columnBuilder.AddAttribute(100, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Left);
                columnBuilder.AddAttribute(101, "Width", "1");
                columnBuilder.CloseComponent();
                columnBuilder.OpenComponent<GridColumn>(103);
                columnBuilder.AddAttribute(104, "Field", "CreatedOnLabel");
                columnBuilder.AddAttribute(105, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Left);
                columnBuilder.AddAttribute(106, "Width", "24");
                columnBuilder.CloseComponent();
                columnBuilder.OpenComponent<GridColumn>(108);
                columnBuilder.AddAttribute(109, "Field", "Title");
                columnBuilder.AddAttribute(110, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Left);
                columnBuilder.AddAttribute(111, "Width", "95");
                columnBuilder.AddAttribute(112, "Template", titleTemplate);
                columnBuilder.CloseComponent();
            };

            // Inside the grid come, in order, the search toolbar, the data manager and adaptor,
            // the cell styling event, the empty template and the columns.
            RenderFragment gridContent = gridBuilder =>
            {
                gridBuilder.OpenComponent<SfToolbar>(63);
                gridBuilder.AddAttribute(64, "ChildContent", toolbarItems);
                gridBuilder.CloseComponent();
                gridBuilder.OpenComponent<SfDataManager>(77);
                gridBuilder.AddAttribute(78, "Adaptor", Syncfusion.Blazor.Adaptors.CustomAdaptor);
                gridBuilder.AddAttribute(79, "ChildContent", adaptor);
                gridBuilder.CloseComponent();
                gridBuilder.OpenComponent<GridEvents<Story>>(83);
                gridBuilder.AddAttribute(84, "QueryCellInfo", EventCallback.Factory.Create<QueryCellInfoEventArgs<Story>>(this, OnCustomizedCell));
                gridBuilder.CloseComponent();
                gridBuilder.OpenComponent<GridTemplates>(86);
                gridBuilder.AddAttribute(87, "EmptyRecordTemplate", emptyRecord);
                gridBuilder.CloseComponent();
                gridBuilder.OpenComponent<GridColumns>(91);
                gridBuilder.AddAttribute(92, "ChildContent", columns);
                gridBuilder.CloseComponent();
            };

            RenderFragment content = contentBuilder =>
            {
                // Grouping, selection, sorting, alternate rows and hover are off; virtualization
                // renders only the visible rows of the full-height grid.
                contentBuilder.OpenComponent<SfGrid<Story>>(54);
                contentBuilder.AddAttribute(55, "AllowGrouping", false);
                contentBuilder.AddAttribute(56, "AllowSelection", false);
                contentBuilder.AddAttribute(57, "AllowSorting", false);
                contentBuilder.AddAttribute(58, "EnableAltRow", false);
                contentBuilder.AddAttribute(59, "EnableHover", false);
                contentBuilder.AddAttribute(60, "EnableVirtualization", true);
                contentBuilder.AddAttribute(61, "Height", "100%");
                contentBuilder.AddAttribute(62, "ChildContent", gridContent);
                // Stores the rendered grid in the field for this panel's group; TableOf later
                // reads the same field.
                contentBuilder.AddComponentReferenceCapture(134, value =>
                {
                    if (isCompany)
                        companyTable = (SfGrid<Story>)value;
                    else
                        generalTable = (SfGrid<Story>)value;
                });
                contentBuilder.CloseComponent();
            };

            builder.OpenComponent<DashboardLayoutPanel>(41);
            builder.AddAttribute(42, "Row", 6);
            // Company occupies columns 0 to 9 and general occupies columns 10 to 19 in row 6,
            // directly under the spotlight panel.
            builder.AddAttribute(43, "Column", isCompany ? 0 : 10);
            builder.AddAttribute(44, "SizeX", 10);
            builder.AddAttribute(45, "SizeY", 5);
            builder.AddAttribute(46, "CssClass", "metric list");
            builder.AddAttribute(47, "HeaderTemplate", header);
            builder.AddAttribute(53, "ContentTemplate", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Company selects the company metric; every other group falls through to the general
        /// metric.
        /// </summary>
        private Metric MetricOf(StoryGroup group)
        {
            return group == StoryGroup.Company ? companyMetric : generalMetric;
        }

        /// <summary>
        /// Returns whichever grid was captured for the group, or null if that grid has not rendered
        /// yet.
        /// </summary>
        private SfGrid<Story> TableOf(StoryGroup group)
        {
            return group == StoryGroup.Company ? companyTable : generalTable;
        }
    }
}
