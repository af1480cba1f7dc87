using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using static DraveRa.Insight.Wasm.Resources;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Services.Insight;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using UserFilterDataTransfer = DraveRa.Core.DataTransfers.UserFilter;

namespace DraveRa.Insight.Wasm.Shared;

/// <summary>
/// ***********************************************
/// <para>
/// Partial Class <c>FilterAction</c></para>
/// <para>
/// Restricted page for single filter action.</para>
/// </summary>
[Authorize]
public class FilterAction : ComponentBase
{
    /// <summary>
    /// ***********************************************
    /// <para>
    /// Global scoped property <c>DataService</c></para>
    /// <para>
    /// Contains the Data Service for the application.</para>
    /// </summary>
    [Inject] protected IDataService DataService { get; set; } = null!;

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Gets or sets the CssClass parameter.</para>
    /// </summary>
    [Parameter] public string CssClass { get; set; } = string.Empty;

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Gets or sets the Filter parameter.</para>
    /// </summary>
    [Parameter] public UserFilter? Filter { get; set; }

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Gets or sets the Label parameter.</para>
    /// </summary>
    [Parameter] public string Label { get; set; } = string.Empty;

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Gets or sets the Tooltip parameter.</para>
    /// </summary>
    [Parameter] public string Tooltip { get; set; } = string.Empty;

    [Parameter] public EventCallback<UserFilter?> ValueChangeBegin { get; set; }

    [Parameter] public EventCallback<UserFilter?> ValueChangeEnd { get; set; }

    private readonly Dictionary<string, object> attributes = new();
    private DateTime valueTime;

    protected override void OnInitialized()
    {
        // These attributes are built once, so later changes to CssClass or Tooltip do not reach
        // the label span.
        if (!string.IsNullOrWhiteSpace(CssClass))
        {
            attributes.Add("class", CssClass);
        }

        if (!string.IsNullOrWhiteSpace(Tooltip))
        {
            attributes.Add("title", Tooltip);
        }
    }

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Updates parent and data services on all action change.</para>
    /// </summary>
    private async Task OnAllUpdated()
    {
        // Begin fires before the insert and End after it, so the parent can show progress around
        // the save.
        if (ValueChangeBegin.HasDelegate)
        {
            await ValueChangeBegin.InvokeAsync(Filter);
        }

        var filter = DataService.Mapper.Map<UserFilterDataTransfer>(Filter);
        // The add path inserts a new filter, while the toggle and time paths update an existing
        // one.
        await DataService.InsertUserFilter(filter);

        if (ValueChangeEnd.HasDelegate)
        {
            await ValueChangeEnd.InvokeAsync(Filter);
        }
    }

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Updates parent and data services on check change.</para>
    /// </summary>
    private async Task OnCheckChanged(ChangeEventArgs args)
    {
        // A non-bool value leaves IsSelected unchanged, but the filter is still saved and both
        // callbacks still fire.
        if (args.Value is bool value)
        {
            Filter!.IsSelected = value;
        }

        if (ValueChangeBegin.HasDelegate)
        {
            await ValueChangeBegin.InvokeAsync(Filter);
        }

        var filter = DataService.Mapper.Map<UserFilterDataTransfer>(Filter);
        await DataService.UpdateUserFilter(filter);

        if (ValueChangeEnd.HasDelegate)
        {
            await ValueChangeEnd.InvokeAsync(Filter);
        }
    }

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Initializes the displayed time on created.</para>
    /// </summary>
    private void OnTimeCreated(object args)
    {
        if (Filter!.IsSelected)
        {
            // When selected, the stored hour is in the zone named by Filter.Text (a Windows id,
            // resolved through the "001" default territory) and is shown in the browser's local
            // zone. For example, hour 9 stored for a UTC+1 zone shows as 8 in a UTC browser.
            valueTime = TimeZoneInfo.ConvertTime(new DateTime(
                    DateTime.Now.Year,
                    DateTime.Now.Month,
                    DateTime.Now.Day,
                    Filter.Value,
                    0,
                    0),
                TimeZoneInfo.FindSystemTimeZoneById(TimeZoneConverter.TZConvert.WindowsToIana(Filter.Text, "001")),
                TimeZoneInfo.Local);

            // Filter.Value now holds the local hour in memory only; it is not saved here. Text names
            // the local zone with it, so a later save pairs the hour with its zone.
            Filter.Value = valueTime.Hour;
            Filter.Text = TimeZoneConverter.TZConvert.IanaToWindows(TimeZoneInfo.Local.Id);
        }
        else
        {
            // When not selected, the stored hour is shown unconverted.
            valueTime = new DateTime(
                DateTime.Now.Year,
                DateTime.Now.Month,
                DateTime.Now.Day,
                Filter.Value,
                0,
                0);
        }
    }

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Updates parent and data services on time change event.</para>
    /// </summary>
    private async Task OnTimeChanged(ChangeEventArgs<DateTime?> args)
    {
        // Text becomes the local zone's Windows id on every change, so any saved hour is paired
        // with the zone it was picked in. This reassignment happens even when nothing is saved.
        Filter!.Text = TimeZoneConverter.TZConvert.IanaToWindows(TimeZoneInfo.Local.Id);

        // A cleared picker (null) or an unchanged time skips the save.
        if (args.Value.HasValue && !valueTime.Equals(args.Value))
        {
            // Keep only the local hour of today, without minutes or seconds,
            // so the time zone is converted properly
            valueTime = new DateTime(
                DateTime.Now.Year,
                DateTime.Now.Month,
                DateTime.Now.Day,
                args.Value.Value.Hour,
                0,
                0);

            // Minutes are dropped, so a pick of 14:30 is stored as 14.
            Filter.Value = valueTime.Hour;
            var filter = DataService.Mapper.Map<UserFilterDataTransfer>(Filter);
            await DataService.UpdateUserFilter(filter);
        }
    }

    /// <summary>
    /// ***********************************************
    /// <para>
    /// Renders an add button for an invalid filter, otherwise a toggle with an optional time picker.</para>
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A missing or invalid filter renders only an add button that inserts it.
        if (Filter?.IsValid != true)
        {
            builder.OpenComponent<SfButton>(0);
            builder.AddAttribute(1, "CssClass", CssClass);
            builder.AddAttribute(2, "HtmlAttributes", new Dictionary<string, object> { { "title", Tooltip } });
            builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAllUpdated));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(5, Label)));
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(6, "label");
        builder.AddAttribute(7, "class", "toggle");

        // The two branches differ only in the checked attribute; each uses its own sequence
        // numbers so the diff stays stable.
        if (Filter?.IsSelected ?? false)
        {
            builder.OpenElement(8, "input");
            builder.AddAttribute(9, "type", "checkbox");
            builder.AddAttribute(10, "checked");
            builder.AddAttribute(11, "autocomplete", "off");
            builder.AddAttribute(12, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnCheckChanged));
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(13, "input");
            builder.AddAttribute(14, "type", "checkbox");
            builder.AddAttribute(15, "autocomplete", "off");
            builder.AddAttribute(16, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnCheckChanged));
            builder.CloseElement();
        }

        builder.AddMarkupContent(17, "<span class=\"checkmark\"></span>");

        if (!string.IsNullOrWhiteSpace(Label))
        {
            builder.OpenElement(18, "span");
            builder.AddMultipleAttributes(19, attributes);
            builder.AddContent(20, Label);
            builder.CloseElement();
        }

        builder.CloseElement();

        // The time picker appears only for filters carrying a zone id in Text.
        if (!string.IsNullOrWhiteSpace(Filter?.Text))
        {
            builder.OpenComponent<SfTimePicker<DateTime?>>(21);
            builder.AddAttribute(22, "Placeholder", Labels.SelectTime.Value);
            builder.AddAttribute(23, "AllowEdit", true);
            builder.AddAttribute(24, "ShowClearButton", true);
            builder.AddAttribute(25, "Width", "150px");
            // The picker starts at the time prepared in OnTimeCreated; until that runs, valueTime
            // is its default.
            builder.AddAttribute(26, "Value", (DateTime?)valueTime);
            builder.AddAttribute(27, "StrictMode", true);
            // A 60-minute step with Min 00:00 and Max 23:00 today limits the choice to whole hours
            // 0 to 23.
            builder.AddAttribute(28, "Step", 60);
            // The local zone's standard name is appended to the display format, so the picked hour
            // reads as local time.
            builder.AddAttribute(29, "Format", "hh tt " + TimeZoneInfo.Local.StandardName);
            builder.AddAttribute(30, "Min", new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0));
            builder.AddAttribute(31, "Max", new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 0, 0));
            builder.AddAttribute(32, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<TimePickerEvents<DateTime?>>(33);
                content.AddAttribute(34, "Created", EventCallback.Factory.Create<object>(this, OnTimeCreated));
                content.AddAttribute(35, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<DateTime?>>(this, OnTimeChanged));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
