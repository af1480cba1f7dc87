// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Calendars;

/// <summary>
/// A choice of times from Min to Max, Step minutes apart, shown in Format. Raises Created once
/// after the first render and ValueChange on each pick (default when cleared).
/// </summary>
public class SfTimePicker<TValue> : ComponentBase
{
    /// <summary>
    /// AllowEdit and StrictMode are accepted but never read. This stub offers only a drop-down of
    /// fixed times with nothing to type into. Syncfusion's time picker, by contrast, takes typed
    /// times in its text box when AllowEdit is on, and with StrictMode it keeps them within Min and
    /// Max.
    /// </summary>
    [Parameter] public bool AllowEdit { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public string? Format { get; set; }
    [Parameter] public DateTime Max { get; set; } = DateTime.Today.AddDays(1).AddMinutes(-1);
    [Parameter] public DateTime Min { get; set; } = DateTime.Today;
    [Parameter] public string? Placeholder { get; set; }
    [Parameter] public bool ShowClearButton { get; set; }
    [Parameter] public int Step { get; set; } = 30;
    [Parameter] public bool StrictMode { get; set; }
    [Parameter] public TValue? Value { get; set; }
    [Parameter] public string? Width { get; set; }

    internal TimePickerEvents<TValue>? Events { get; set; }

    private TValue? current, given;

    protected override void OnParametersSet()
    {
        if (EqualityComparer<TValue>.Default.Equals(Value, given)) return;
        current = given = Value;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender && Events is not null) await Events.Created.InvokeAsync(null);
    }

    private List<DateTime> Times()
    {
        var times = new List<DateTime>();
        for (var time = Min; time <= Max && Step > 0; time = time.AddMinutes(Step)) times.Add(time);
        return times;
    }

    private async Task PickAsync(DateTime? time)
    {
        current = time is { } t && (object)t is TValue value ? value : default;
        if (Events is not null) await Events.ValueChange.InvokeAsync(new ChangeEventArgs<TValue> { Value = current! });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var times = Times();
        var at = (current as DateTime?)?.TimeOfDay;
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "e-control-wrapper e-timepicker e-input-group e-lib");
        builder.AddAttribute(2, "style", Width is null ? null : $"width:{Width}");
        builder.OpenElement(3, "select");
        builder.AddAttribute(4, "class", "e-timepicker e-input");
        builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
            e => PickAsync(int.TryParse(e.Value as string, out var i) && i >= 0 && i < times.Count ? times[i] : null)));
        builder.OpenElement(6, "option");
        builder.AddAttribute(7, "value", "");
        builder.AddAttribute(8, "selected", at is null);
        builder.AddContent(9, Placeholder);
        builder.CloseElement();
        for (var i = 0; i < times.Count; i++)
        {
            builder.OpenElement(10, "option");
            builder.AddAttribute(11, "value", i.ToString());
            builder.AddAttribute(12, "selected", times[i].TimeOfDay == at);
            builder.AddContent(13, string.IsNullOrEmpty(Format) ? times[i].ToShortTimeString() : times[i].ToString(Format));
            builder.CloseElement();
        }
        builder.CloseElement();
        if (ShowClearButton && at is not null)
        {
            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "class", "e-clear-icon");
            builder.AddAttribute(16, "title", "Clear");
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PickAsync(null)));
            builder.AddContent(18, "\u00D7");
            builder.CloseElement();
        }
        builder.OpenComponent<CascadingValue<SfTimePicker<TValue>>>(19);
        builder.AddAttribute(20, "Value", this);
        builder.AddAttribute(21, "IsFixed", true);
        builder.AddAttribute(22, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
    }
}

public class TimePickerEvents<TValue> : ComponentBase
{
    [CascadingParameter] internal SfTimePicker<TValue>? Picker { get; set; }
    [Parameter] public EventCallback<object> Created { get; set; }
    [Parameter] public EventCallback<ChangeEventArgs<TValue>> ValueChange { get; set; }

    protected override void OnInitialized()
    {
        if (Picker is not null) Picker.Events = this;
    }
}

public class ChangeEventArgs<TValue>
{
    public TValue Value { get; set; } = default!;
}
