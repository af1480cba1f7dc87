/*
 * Shows program managers a grid of company contacts that can be added, edited and deleted in
 * place, and shows every other user a not-granted message. Initialization sets the feature flag
 * and then loads reports. The render tree builds one dashboard panel whose header is a metric
 * toolbar and whose content holds a delete-confirmation dialog and the grid. The grid reads and
 * writes rows through a custom adaptor that gets the user's company and domains. The grid and
 * dialog references are captured during rendering and used by the button handlers, and the
 * isClosed flag links the grid's delete request to the dialog's confirmation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;

using DraveRa.Core.Models.Insight;
using DraveRa.Core.Utility;
using DraveRa.Insight.Wasm.Shared;
using DraveRa.Insight.Wasm.Shared.Adaptors;
using DraveRa.Insight.Wasm.Shared.Layouts;

namespace DraveRa.Insight.Wasm.Pages.Manager
{
    /* 1) Manager - Manage accounts */
    [Authorize]
    [Layout(typeof(DashboardLayout))]
    [Route("/manage/accounts")]
    public class Accounts : DashboardPage
    {
        // --------------- Declaration ---------------------
        SfGrid<Contact> contactTable;
        /// <summary>
        /// Set by the reference capture in RenderContent, so it stays null until the content first
        /// renders; each use goes through ?. and falls back to a completed task.
        /// </summary>
        SfDialog dialog;
        /// <summary>
        /// True while no delete confirmation is pending. OnActionBegan sets it to false after
        /// showing the dialog and OnDialogClosed sets it back, so its value decides whether a
        /// delete request is stopped or allowed through.
        /// </summary>
        private bool isClosed = true;

        // ---------------- Events -------------------------
        protected override async Task OnInitializedAsync()
        {
            base.OnInitialized();
            // The flag is set before the first await, whose render would otherwise build the grid.
            OnParametersSet();

            // Reports for the dashboard's category load only after the flag is set, so any render
            // during this await already shows the right branch.
            ViewService.Reports = await RetrieveReports(dashboard.ReportCategory);
        }

        /// <summary>
        /// IsNoFeature is the negation of IsProgramManager, and BuildRenderTree checks it first.
        /// The check runs again whenever parameters are set, so it always matches the current
        /// profile.
        /// </summary>
        protected override void OnParametersSet() { ViewService.IsNoFeature = !PageContext.UserProfile.IsProgramManager; }

        private void OnRowBound(RowDataBoundEventArgs<Contact> args)
        {
            // Only inactive users get the "inactive" CSS class; rows for active users keep the
            // default styling.
            if (!args.Data.IsActiveUser) { args.Row.AddClass(new[] { "inactive" }); }
        }

        private async Task OnCommandClicked(CommandClickEventArgs<Contact> args)
        {
            // The settings command column sets no Type, while the edit, delete, save and cancel
            // commands each set one. A None type therefore marks a click on the settings button,
            // and every other command is left to the grid.
            if (args.CommandColumn.Type == CommandButtonType.None) // Open the selected user's settings
            {
                // Filters for the selected user are set up before navigating. BackRoute and
                // PageHeader are also set so the settings page can return here and show the user's
                // full name with the email in parentheses.
                await DataService.InitUserFilters(args.RowData.Id);

                ViewService.BackRoute = Navigation.GetPath();
                ViewService.PageHeader =  $"{args.RowData.FullName} ({args.RowData.EmailAddress})";

                // The path is relative and ends with the row's Id, the grid's hidden primary key.
                Navigation.NavigateTo($"settings/{args.RowData.Id}");
            }
        }

        private async Task OnActionBegan(ActionEventArgs<Contact> args)
        {
            // The first delete request on an existing row (IsValid) is cancelled and the dialog
            // opens instead. isClosed then stays false until the dialog closes, so the repeat
            // request from OnDeleteConfirmed goes through. Rows with IsValid false are deleted
            // without the dialog.
            if (args.RequestType == Syncfusion.Blazor.Grids.Action.Delete && args.Data.IsValid && isClosed)
            {
                // Cancelling stops the grid's own delete. The dialog's confirm button later calls
                // DeleteRecordAsync, which raises a new Delete action.
                args.Cancel = true;
                await (dialog?.ShowAsync() ?? Task.CompletedTask);
                // The flag is cleared after the dialog is shown, so the repeat request that comes
                // while the dialog is open is not stopped again.
                isClosed = false;
            }
        }

        /// <summary>
        /// The text box's new value is passed to the grid's search, which filters the rows shown.
        /// When the grid reference is not yet captured, nothing happens.
        /// </summary>
        private async Task OnSearchChanged(ChangedEventArgs args) { await (contactTable?.SearchAsync(args.Value) ?? Task.CompletedTask); }

        private async Task OnRecordAdded() /* https://ej2.syncfusion.com/aspnetcore/documentation/grid/edit/edit-template/ */
        {
            // Any row already in edit mode is closed first, and then a new blank record is
            // started. Under NewRowPosition.Top the new record appears at the top of the grid.
            await (contactTable?.CloseEditAsync() ?? Task.CompletedTask);
            await (contactTable?.AddRecordAsync() ?? Task.CompletedTask);
        }

        /// <summary>
        /// Ending the edit commits the row being edited, which the grid then saves through the data
        /// manager's custom adaptor.
        /// </summary>
        private async Task OnRecordSaved() { await (contactTable?.EndEditAsync() ?? Task.CompletedTask); }
            
        private async Task OnRecordCancelled() { await (contactTable?.CloseEditAsync() ?? Task.CompletedTask); }

        private async Task OnDeleteConfirmed()
        { 
            // The delete runs while isClosed is still false, so OnActionBegan lets it through. If
            // the dialog were hidden first, its Closed event could set the flag back before the
            // delete, and the request would be stopped and the dialog shown again.
            await (contactTable?.DeleteRecordAsync() ?? Task.CompletedTask);
            await (dialog?.HideAsync() ?? Task.CompletedTask);
        }

        /// <summary>
        /// No delete is issued. Hiding the dialog raises Closed, which sets isClosed back so the
        /// next delete click asks again.
        /// </summary>
        private async Task OnDeleteCancelled() { await (dialog?.HideAsync() ?? Task.CompletedTask); }

        /// <summary>
        /// Wired to the dialog's Closed event through DialogEvents. It runs whichever way the
        /// dialog closes, including through its close icon.
        /// </summary>
        private void OnDialogClosed() { isClosed = true; }

        // ---------------- Layout -------------------------
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Users without the feature get only a message box, and the early return keeps the
            // dashboard and grid from being built.
            if (ViewService.IsNoFeature)
            {
                builder.OpenComponent<MessageBox>(0);
                builder.AddAttribute(1, "IsDashboardMode", true);
                builder.AddAttribute(2, "Message", Resources.Messages.NotGranted.Value);
                builder.AddAttribute(3, "Text", Resources.Messages.NoFeature.Value);
                builder.CloseComponent();
                return;
            }

            // The layout is fixed, with no resizing, dragging or floating. It has 28 columns of
            // square cells (aspect ratio 1) with 15-pixel spacing, and its single panel spans 26
            // columns and 14 rows from the top-left cell.
            builder.OpenComponent<Syncfusion.Blazor.Layouts.SfDashboardLayout>(4);
            builder.AddAttribute(5, "AllowResizing", false);
            builder.AddAttribute(6, "AllowDragging", false);
            builder.AddAttribute(7, "AllowFloating", false);
            builder.AddAttribute(8, "CellSpacing", new double[] { 15d, 15d });
            builder.AddAttribute(9, "CellAspectRatio", 1d);
            builder.AddAttribute(10, "Columns", 28);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<Syncfusion.Blazor.Layouts.DashboardLayoutPanels>(12);
                layout.AddAttribute(13, "ChildContent", (RenderFragment)(panels =>
                {
                    panels.OpenComponent<Syncfusion.Blazor.Layouts.DashboardLayoutPanel>(14);
                    panels.AddAttribute(15, "Row", 0);
                    panels.AddAttribute(16, "Column", 0);
                    panels.AddAttribute(17, "SizeX", 26);
                    panels.AddAttribute(18, "SizeY", 14);
                    panels.AddAttribute(19, "CssClass", "metric manage");
                    panels.AddAttribute(20, "HeaderTemplate", (RenderFragment)RenderHeader);
                    panels.AddAttribute(25, "ContentTemplate", (RenderFragment)RenderContent);
                    panels.CloseComponent();
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderHeader(RenderTreeBuilder header)
        {
            // Domain ids are joined with " or ", so ids x and y give "x or y". An empty list gives
            // an empty string, which the tooltip logic treats as having no domains.
            var domains = string.Join(" or ", PageContext.UserProfile.Domains.Select(v => v.Id));
            // First() requires the dashboard to have at least one metric and throws when it has
            // none.
            var metric = dashboard.Metrics.First();

            header.OpenComponent<MetricToolbar>(21);
            header.AddAttribute(22, "Title", Resources.Labels.HeaderAccounts.Value);
            header.AddAttribute(23, "IsExportShown", false);
            // The tooltip joins three parts: the metric title formatted with the domain list (left
            // out when there are no domains), then a note, then the description. NoteHighlight is
            // chosen only when domains exist and the company can sign up; for example, with no
            // domains the result is NoteRegular followed by Description.
            header.AddAttribute(24, "Tooltip",
                (string.IsNullOrWhiteSpace(domains) ? string.Empty : Strings.TryFormat(metric.Title, new object[] { domains }))
                + (string.IsNullOrWhiteSpace(domains) || !PageContext.UserProfile.IsCompanySignupable ? metric.NoteRegular : metric.NoteHighlight)
                + metric.Description);
            header.CloseComponent();
        }

        private void RenderContent(RenderTreeBuilder content)
        {
            // Delete confirmation
            content.OpenComponent<SfDialog>(26);
            // The dialog is modal and starts hidden. It becomes visible only through ShowAsync in
            // OnActionBegan.
            content.AddAttribute(27, "Width", "360px");
            content.AddAttribute(28, "ShowCloseIcon", true);
            content.AddAttribute(29, "IsModal", true);
            content.AddAttribute(30, "Visible", false);
            content.AddAttribute(31, "ChildContent", (RenderFragment)(dialogContent =>
            {
                dialogContent.OpenComponent<DialogEvents>(32);
                // This Closed callback is what sets isClosed back after the dialog closes.
                dialogContent.AddAttribute(33, "Closed", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.CloseEventArgs>(this, OnDialogClosed));
                dialogContent.CloseComponent();

                dialogContent.OpenComponent<DialogTemplates>(35);
                dialogContent.AddAttribute(36, "Header", (RenderFragment)(text => text.AddContent(37, Resources.Labels.HeaderDeleteConfirmation.Value)));
                dialogContent.AddAttribute(38, "Content", (RenderFragment)(text => text.AddContent(39, Resources.Labels.DeleteConfirmation.Value)));
                dialogContent.CloseComponent();

                dialogContent.OpenComponent<DialogButtons>(41);
                dialogContent.AddAttribute(42, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(43);
                    buttons.AddAttribute(44, "IsPrimary", true);
                    buttons.AddAttribute(45, "Content", Resources.Labels.HeaderDelete.Value);
                    // The primary button performs the delete, and the outline button only hides
                    // the dialog. Both end in the Closed event.
                    buttons.AddAttribute(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDeleteConfirmed));
                    buttons.CloseComponent();

                    buttons.OpenComponent<DialogButton>(48);
                    buttons.AddAttribute(49, "CssClass", "e-outline");
                    buttons.AddAttribute(50, "Content", Resources.Labels.HeaderCancel.Value);
                    buttons.AddAttribute(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDeleteCancelled));
                    buttons.CloseComponent();
                }));
                dialogContent.CloseComponent();
            }));
            // The reference is captured before the component closes and is assigned again on each
            // render. OnActionBegan and both dialog buttons use it.
            content.AddComponentReferenceCapture(52, value => dialog = (SfDialog)value);
            content.CloseComponent();

            // Accounts
            content.OpenComponent<SfGrid<Contact>>(54);
            content.AddAttribute(55, "AllowSelection", true);
            content.AddAttribute(56, "AllowSorting", true);
            content.AddAttribute(57, "AllowTextWrap", true);
            content.AddAttribute(58, "EnableAltRow", true);
            content.AddAttribute(59, "EnableHover", false);
            // Virtualization renders only the visible rows. Each row has a fixed height of 40
            // pixels, and the grid fills its panel's height.
            content.AddAttribute(60, "EnableVirtualization", true);
            content.AddAttribute(61, "RowHeight", 40d);
            content.AddAttribute(62, "Height", "100%");
            content.AddAttribute(63, "ChildContent", (RenderFragment)RenderGridContent);
            content.AddComponentReferenceCapture(218, value => contactTable = (SfGrid<Contact>)value);
            content.CloseComponent();
        }

        private void RenderGridContent(RenderTreeBuilder grid)
        {
            // The toolbar has the add button on the right and the search box on the left. Both
            // call handlers that work on the captured grid reference.
            grid.OpenComponent<SfToolbar>(64);
            grid.AddAttribute(65, "Height", "50px");
            grid.AddAttribute(66, "ChildContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<ToolbarItems>(67);
                toolbar.AddAttribute(68, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<ToolbarItem>(69);
                    items.AddAttribute(70, "Align", ItemAlign.Right);
                    items.AddAttribute(71, "Template", (RenderFragment)(item =>
                    {
                        item.OpenComponent<SfButton>(72);
                        item.AddAttribute(73, "IconCss", "main-icon add-icon");
                        item.AddAttribute(74, "IsPrimary", true);
                        item.AddAttribute(75, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRecordAdded));
                        item.AddAttribute(76, "HtmlAttributes", new Dictionary<string, object> { { "title", Resources.Labels.CreateRecord } });
                        item.AddAttribute(77, "ChildContent", (RenderFragment)(text => text.AddContent(78, Resources.Labels.HeaderAdd.Value)));
                        item.CloseComponent();
                    }));
                    items.CloseComponent();

                    items.OpenComponent<ToolbarItem>(80);
                    items.AddAttribute(81, "Type", ItemType.Input);
                    items.AddAttribute(82, "Align", ItemAlign.Left);
                    items.AddAttribute(83, "Template", (RenderFragment)(item =>
                    {
                        item.OpenComponent<SfTextBox>(84);
                        item.AddAttribute(85, "Placeholder", Resources.Labels.SearchContact.Value);
                        item.AddAttribute(86, "ShowClearButton", true);
                        item.AddAttribute(87, "Width", "250px");
                        item.AddAttribute(88, "ValueChange", EventCallback.Factory.Create<ChangedEventArgs>(this, OnSearchChanged));
                        item.CloseComponent();
                    }));
                    items.CloseComponent();
                }));
                toolbar.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<Syncfusion.Blazor.Data.SfDataManager>(90);
            // CustomAdaptor hands data operations to the ContactAdaptor child. That child gets the
            // company id and valid domains from the user's profile.
            grid.AddAttribute(91, "Adaptor", Syncfusion.Blazor.Adaptors.CustomAdaptor);
            grid.AddAttribute(92, "ChildContent", (RenderFragment)(manager =>
            {
                manager.OpenComponent<ContactAdaptor>(93);
                manager.AddAttribute(94, "CompanyId", PageContext.UserProfile.CompanyId);
                manager.AddAttribute(95, "ValidDomains", PageContext.UserProfile.Domains);
                manager.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<GridEditSettings>(97);
            // Rows are edited in place and new rows appear at the top. The grid's built-in delete
            // confirmation is turned off because the page's own dialog handles confirmation in
            // OnActionBegan.
            grid.AddAttribute(98, "Mode", EditMode.Normal);
            grid.AddAttribute(99, "NewRowPosition", NewRowPosition.Top);
            grid.AddAttribute(100, "AllowAdding", true);
            grid.AddAttribute(101, "AllowEditing", true);
            grid.AddAttribute(102, "AllowDeleting", true);
            grid.AddAttribute(103, "AllowEditOnDblClick", true);
            grid.AddAttribute(104, "ShowDeleteConfirmDialog", false);
            // IsValid tells an existing record from a new one, so the edit header reads either
            // edit account or new account.
            grid.AddAttribute(105, "HeaderTemplate", (RenderFragment<object>)(context => header =>
            {
                header.OpenElement(106, "span");
                header.AddContent(107, (context as Contact).IsValid ? Resources.Labels.HeaderEditAccount : Resources.Labels.HeaderNewAccount);
                header.CloseElement();
            }));
            // The footer's save and cancel buttons call EndEditAsync and CloseEditAsync, the same
            // calls used by the toolbar and command handlers.
            grid.AddAttribute(108, "FooterTemplate", (RenderFragment<object>)(context => footer =>
            {
                footer.OpenComponent<SfButton>(109);
                footer.AddAttribute(110, "IsPrimary", true);
                footer.AddAttribute(111, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRecordSaved));
                footer.AddAttribute(112, "HtmlAttributes", new Dictionary<string, object> { { "title", Resources.Labels.SaveRecordChanges } });
                footer.AddAttribute(113, "ChildContent", (RenderFragment)(text => text.AddContent(114, Resources.Labels.HeaderSave.Value)));
                footer.CloseComponent();

                footer.OpenComponent<SfButton>(116);
                footer.AddAttribute(117, "CssClass", "e-outline");
                footer.AddAttribute(118, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRecordCancelled));
                footer.AddAttribute(119, "HtmlAttributes", new Dictionary<string, object> { { "title", Resources.Labels.CancelRecordChanges } });
                footer.AddAttribute(120, "ChildContent", (RenderFragment)(text => text.AddContent(121, Resources.Labels.HeaderCancel.Value)));
                footer.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<GridEvents<Contact>>(123);
            // OnActionBegin stops deletes that need confirmation, RowDataBound styles inactive
            // rows and CommandClicked opens settings.
            grid.AddAttribute(124, "OnActionBegin", EventCallback.Factory.Create<ActionEventArgs<Contact>>(this, OnActionBegan));
            grid.AddAttribute(125, "RowDataBound", EventCallback.Factory.Create<RowDataBoundEventArgs<Contact>>(this, OnRowBound));
            grid.AddAttribute(126, "CommandClicked", EventCallback.Factory.Create<CommandClickEventArgs<Contact>>(this, OnCommandClicked));
            grid.CloseComponent();

            grid.OpenComponent<GridColumns>(128);
            grid.AddAttribute(129, "ChildContent", (RenderFragment)RenderColumns);
            grid.CloseComponent();
        }

        private void RenderColumns(RenderTreeBuilder columns)
        {
            // Settings
            columns.OpenComponent<GridColumn>(130);
            columns.AddAttribute(131, "TextAlign", TextAlign.Center);
            columns.AddAttribute(132, "Width", "10");
            columns.AddAttribute(133, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<GridCommandColumns>(134);
                column.AddAttribute(135, "ChildContent", (RenderFragment)(commands =>
                {
                    commands.OpenComponent<GridCommandColumn>(136);
                    commands.AddAttribute(137, "ButtonOption", new CommandButtonOptions { CssClass = "e-flat profile", IconCss = "main-icon profile-icon" });
                    commands.AddAttribute(138, "Title", Resources.Labels.OpenSettings.Value);
                    commands.CloseComponent();
                }));
                column.CloseComponent();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(140);
            // Id is hidden but marked as the primary key, which the grid uses to tell rows apart
            // when editing and deleting.
            columns.AddAttribute(141, "Field", "Id");
            columns.AddAttribute(142, "IsPrimaryKey", true);
            columns.AddAttribute(143, "Visible", false);
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(145);
            columns.AddAttribute(146, "Field", "FirstName");
            columns.AddAttribute(147, "TextAlign", TextAlign.Left);
            columns.AddAttribute(148, "Width", "50");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(150);
            columns.AddAttribute(151, "Field", "LastName");
            columns.AddAttribute(152, "TextAlign", TextAlign.Left);
            columns.AddAttribute(153, "Width", "50");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(155);
            columns.AddAttribute(156, "Field", "JobTitle");
            columns.AddAttribute(157, "TextAlign", TextAlign.Left);
            columns.AddAttribute(158, "Width", "60");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(160);
            columns.AddAttribute(161, "Field", "EmailAddress");
            columns.AddAttribute(162, "TextAlign", TextAlign.Left);
            columns.AddAttribute(163, "Width", "80");
            // The email box is enabled and checked on input only when IsValid is false, which
            // means for new records. Existing accounts keep their email, and a null context also
            // gives false, leaving the box disabled.
            columns.AddAttribute(164, "EditTemplate", (RenderFragment<object>)(context => editor =>
            {
                editor.OpenComponent<SfTextBox>(165);
                editor.AddAttribute(166, "ID", "EmailAddress");
                editor.AddAttribute(167, "Type", InputType.Email);
                editor.AddAttribute(168, "Enabled", (context as Contact)?.IsValid == false);
                editor.AddAttribute(169, "ValidateOnInput", (context as Contact)?.IsValid == false);
                editor.AddAttribute(170, "Value", (context as Contact).EmailAddress);
                // Typed text is written straight to the row's EmailAddress. ValueExpression names
                // the same property so validation is tied to that field.
                editor.AddAttribute(171, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => (context as Contact).EmailAddress = value));
                editor.AddAttribute(172, "ValueExpression", (Expression<Func<string>>)(() => (context as Contact).EmailAddress));
                editor.CloseComponent();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(174);
            columns.AddAttribute(175, "Field", "IsProgramManager");
            columns.AddAttribute(176, "TextAlign", TextAlign.Center);
            columns.AddAttribute(177, "Width", "30");
            columns.AddAttribute(178, "Template", (RenderFragment<object>)(context => toggle =>
            {
                toggle.OpenElement(179, "label");
                // This is the read-only view of the flag, styled and set as disabled. The flag can
                // be changed only in the EditTemplate below.
                toggle.AddAttribute(180, "class", "toggle disabled");
                toggle.OpenElement(181, "input");
                toggle.AddAttribute(182, "type", "checkbox");
                toggle.AddAttribute(183, "autocomplete", "off");
                toggle.AddAttribute(196, "disabled", true);
                toggle.AddAttribute(184, "checked", BindConverter.FormatValue((context as Contact).IsProgramManager));
                // CreateBinder turns the checkbox's changed value into a bool and assigns it to
                // IsProgramManager. SetUpdatesAttributeName tells the renderer that the browser
                // changes the checked attribute, so the rendered state stays in step.
                toggle.AddAttribute(185, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => (context as Contact).IsProgramManager = value, (context as Contact).IsProgramManager));
                toggle.SetUpdatesAttributeName("checked");
                toggle.CloseElement();
                toggle.AddMarkupContent(186, "<span class=\"checkmark\"></span>");
                toggle.CloseElement();
            }));
            // The editable toggle is the same markup without the disabled class and attribute, so
            // the flag changes only while its row is being edited.
            columns.AddAttribute(187, "EditTemplate", (RenderFragment<object>)(context => toggle =>
            {
                toggle.OpenElement(188, "label");
                toggle.AddAttribute(189, "class", "toggle");
                toggle.OpenElement(190, "input");
                toggle.AddAttribute(191, "type", "checkbox");
                toggle.AddAttribute(192, "autocomplete", "off");
                toggle.AddAttribute(193, "checked", BindConverter.FormatValue((context as Contact).IsProgramManager));
                toggle.AddAttribute(194, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => (context as Contact).IsProgramManager = value, (context as Contact).IsProgramManager));
                toggle.SetUpdatesAttributeName("checked");
                toggle.CloseElement();
                toggle.AddMarkupContent(195, "<span class=\"checkmark\"></span>");
                toggle.CloseElement();
            }));
            columns.CloseComponent();

            // Edit, delete, save and cancel
            columns.OpenComponent<GridColumn>(197);
            // The grid shows these four commands depending on the row's state. Edit and delete
            // apply to rows not being edited, and save and cancel apply to the row in edit mode.
            columns.AddAttribute(198, "TextAlign", TextAlign.Center);
            columns.AddAttribute(199, "Width", "20");
            columns.AddAttribute(200, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<GridCommandColumns>(201);
                column.AddAttribute(202, "ChildContent", (RenderFragment)(commands =>
                {
                    commands.OpenComponent<GridCommandColumn>(203);
                    commands.AddAttribute(204, "Type", CommandButtonType.Edit);
                    commands.AddAttribute(205, "ButtonOption", new CommandButtonOptions { CssClass = "e-flat", IconCss = "main-icon edit-icon" });
                    commands.CloseComponent();

                    commands.OpenComponent<GridCommandColumn>(207);
                    // A delete from this button raises the Delete action. OnActionBegan stops that
                    // action for existing rows until the dialog confirms it.
                    commands.AddAttribute(208, "Type", CommandButtonType.Delete);
                    commands.AddAttribute(209, "ButtonOption", new CommandButtonOptions { CssClass = "e-flat", IconCss = "main-icon delete-icon" });
                    commands.CloseComponent();

                    commands.OpenComponent<GridCommandColumn>(211);
                    commands.AddAttribute(212, "Type", CommandButtonType.Save);
                    commands.AddAttribute(213, "ButtonOption", new CommandButtonOptions { CssClass = "e-flat", IconCss = "main-icon save-icon" });
                    commands.CloseComponent();

                    commands.OpenComponent<GridCommandColumn>(215);
                    commands.AddAttribute(216, "Type", CommandButtonType.Cancel);
                    commands.AddAttribute(217, "ButtonOption", new CommandButtonOptions { CssClass = "e-flat", IconCss = "main-icon cancel-icon" });
                    commands.CloseComponent();
                }));
                column.CloseComponent();
            }));
            columns.CloseComponent();
        }
    }
}
