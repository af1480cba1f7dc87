/*
 * Renders a toolbar row for a metric widget: an optional styled title, refresh, export and
 * view-toggle icons that raise the parent's callbacks, a report action, and a category drop-down.
 * The title and filter attribute dictionaries are built once in OnInitialized. The selected
 * category lives in a private field, seeded from Category or the first Categories key. Later
 * parameter updates overwrite that field only when ForceReset is set. The report icon renders a
 * downloadable copy of Report, and OnDrillDown renders a category-specific copy through the
 * captured ReportAction reference.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Syncfusion.Blazor.DropDowns;
using DraveRa.Core.Models;
using DraveRa.Core.Models.Insight;

namespace DraveRa.Insight.Wasm.Shared;

[Authorize]
public class MetricToolbar : ComponentBase
{
    #region Members

    /// <summary>
    /// Set by the reference capture when Report is rendered, and null before that or when there is
    /// no Report. OnDrillDown then does nothing.
    /// </summary>
    ReportAction? action;

    Dictionary<string, object> titleAttributes = new();
    Dictionary<string, object> filterAttributes = new();

    /// <summary>
    /// Kept apart from the Category parameter so a user's drop-down choice is not overwritten every
    /// time the parent re-renders.
    /// </summary>
    string category = string.Empty;

    #endregion

    #region Properties

    [Parameter]
    public string Title { get; set; } = string.Empty;

    [Parameter]
    public string Tooltip { get; set; } = string.Empty;

    [Parameter]
    public string? TitleColor { get; set; }

    [Parameter]
    public string? TitleSize { get; set; }

    [Parameter]
    public string? TitleWeight { get; set; }

    [Parameter]
    public bool IsRefreshShown { get; set; }

    [Parameter]
    public EventCallback RefreshStarted { get; set; }

    [Parameter]
    public bool IsExportShown { get; set; } = true;

    [Parameter]
    public EventCallback ExportStarted { get; set; }

    [Parameter]
    public Report? Report { get; set; }

    [Parameter]
    public bool IsToggleShown { get; set; }

    [Parameter]
    public bool IsToggled { get; set; }

    [Parameter]
    public EventCallback<bool> ViewToggled { get; set; }

    [Parameter]
    public bool ForceReset { get; set; }

    [Parameter]
    public IEnumerable<ListItem>? Categories { get; set; }

    [Parameter]
    public string Category { get; set; } = string.Empty;

    [Parameter]
    public EventCallback<string> CategorySelected { get; set; }

    #endregion

    #region Events

    protected override void OnInitialized()
    {
        // For example, a blank Category with "region" as the first category key gives "region".
        // When both are empty or missing, the result is the empty string.
        category = !string.IsNullOrWhiteSpace(Category) ? Category : Categories?.FirstOrDefault()?.Key ?? string.Empty;

        var titleColor = !string.IsNullOrWhiteSpace(TitleColor) ? $"color: {TitleColor};" : string.Empty;
        var titleSize = !string.IsNullOrWhiteSpace(TitleSize) ? $"font-size: {TitleSize};" : string.Empty;
        var titleWeight = !string.IsNullOrWhiteSpace(TitleWeight) ? $"font-weight: {TitleWeight};" : string.Empty;

        // Built once, so later changes to TitleColor, TitleSize or TitleWeight do not restyle the
        // title.
        titleAttributes = new()
        {
            { "class", "header-text" }
        };

        // The style attribute is added only when at least one part exists. For example, TitleColor
        // "red" and TitleSize "14px" give "color: red;font-size: 14px;".
        if (!string.IsNullOrWhiteSpace(titleColor) || !string.IsNullOrWhiteSpace(titleSize) || !string.IsNullOrWhiteSpace(titleWeight))
        {
            titleAttributes.Add("style", titleColor + titleSize + titleWeight);
        }

        filterAttributes = new()
        {
            { "style", "flex-basis: 100px; margin-left: auto" }
        };
    }

    /// <summary>
    /// Without ForceReset, the parent's Category is ignored after initialisation. With it, a
    /// non-blank Category replaces the current selection, while a blank one keeps it.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (!ForceReset)
        {
            return;
        }

        if (!string.IsNullOrWhiteSpace(Category))
        {
            category = Category;
        }
    }

    async Task OnRefreshClicked()
    {
        await RefreshStarted.InvokeAsync();
    }

    async Task OnExportClicked()
    {
        await ExportStarted.InvokeAsync();
    }

    async Task OnToggleClicked()
    {
        // Flips the parameter property locally so the icon changes at once. The next parameter set
        // from the parent replaces it with the parent's value.
        IsToggled = !IsToggled;

        await ViewToggled.InvokeAsync(IsToggled);
    }

    async Task OnListChanged(ChangeEventArgs<string, ListItem> args)
    {
        // Blank values, such as a cleared selection, are not reported to the parent.
        if (!string.IsNullOrWhiteSpace(args.Value))
        {
            await CategorySelected.InvokeAsync(args.Value);
        }
    }

    /// <summary>
    /// The category argument hides the field of the same name. Report is assumed non-null here;
    /// when no ReportAction was captured, a completed task is awaited and nothing is rendered.
    /// </summary>
    public async Task OnDrillDown(string category, IEnumerable<RenderNameValue>? parameters)
    {
        await (action?.RenderReport(Report.MakeDownloadable(Report!, category, parameters)) ?? Task.CompletedTask);
    }

    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!string.IsNullOrWhiteSpace(Title))
        {
            builder.OpenElement(0, "span");
            builder.AddMultipleAttributes(1, titleAttributes);
            builder.AddAttribute(2, "title", Tooltip);
            builder.AddContent(3, Title);
            builder.CloseElement();
        }

        if (IsRefreshShown)
        {
            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", "widget-tool refresh-icon");
            builder.AddAttribute(6, "title", Resources.Labels.RefreshView);
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRefreshClicked));
            builder.CloseElement();
        }

        if (IsExportShown)
        {
            builder.OpenElement(8, "span");
            builder.AddAttribute(9, "class", "widget-tool download-icon");
            builder.AddAttribute(10, "title", Resources.Labels.SaveToFile);
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnExportClicked));
            builder.CloseElement();
        }

        if (Report != null)
        {
            builder.OpenComponent<ReportAction>(12);
            builder.AddAttribute(13, "CssClass", "widget-tool report-icon");
            // The toolbar's own report icon carries no category or drill-down parameters.
            builder.AddAttribute(14, "Report", Report.MakeDownloadable(Report, null, null));
            builder.AddComponentReferenceCapture(15, value => action = (ReportAction)value);
            builder.CloseComponent();
        }

        if (IsToggleShown)
        {
            builder.OpenElement(16, "span");
            // The icon shows "trend" while toggled and "donut" otherwise. The tooltip names the
            // matching view.
            builder.AddAttribute(17, "class", "widget-tool " + (IsToggled ? "trend" : "donut") + "-icon");
            builder.AddAttribute(18, "title", string.Format(Resources.Labels.ToggleType.Value, IsToggled ? "trend" : "current"));
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnToggleClicked));
            builder.CloseElement();
        }

        // The comparison with true covers both a null and an empty Categories.
        if (Categories?.Any() == true)
        {
            builder.OpenComponent<SfDropDownList<string, ListItem>>(20);
            builder.AddAttribute(21, "DataSource", Categories);
            builder.AddAttribute(22, "HtmlAttributes", filterAttributes);
            builder.AddAttribute(23, "Value", category);
            // Value, ValueChanged and ValueExpression keep the private field bound to the list.
            // The separate ValueChange event is what notifies the parent.
            builder.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => category = value));
            builder.AddAttribute(25, "ValueExpression", (Expression<Func<string>>)(() => category));
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(list =>
            {
                list.OpenComponent<DropDownListFieldSettings>(27);
                // Each ListItem's Key is the stored value and its Value is the displayed text.
                list.AddAttribute(28, "Value", "Key");
                list.AddAttribute(29, "Text", "Value");
                list.CloseComponent();
                list.OpenComponent<DropDownListEvents<string, ListItem>>(31);
                list.AddAttribute(32, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, ListItem>>(this, OnListChanged));
                list.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    #endregion
}
