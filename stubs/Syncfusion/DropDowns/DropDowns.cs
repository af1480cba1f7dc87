// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
using System.Collections;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Data;

namespace Syncfusion.Blazor.DropDowns;

/// <summary>A drop-down as its field settings and events tags see it.</summary>
internal interface IFieldOwner
{
    void SetFields(string? text, string? value);
    void SetEvents(object events);
}

/// <summary>Shared parts of the drop-downs: field lookup, the current value and the child tags.</summary>
internal sealed class Picker<TValue>
{
    public string? TextField, ValueField;
    public object? Events;
    public TValue? Current;
    private TValue? given;

    public string? Text(object? item) => (DataUtil.GetValue(item, TextField) ?? item)?.ToString();

    public TValue? Value(object? item) => (ValueField is null ? item : DataUtil.GetValue(item, ValueField)) is TValue value ? value : default;

    /// <summary>A value from the parent replaces the current one only when it differs from the last one given.</summary>
    public void Take(TValue? value)
    {
        if (EqualityComparer<TValue>.Default.Equals(value, given)) return;
        Current = given = value;
    }

    public static RenderFragment Cascade<TOwner>(TOwner owner, RenderFragment? content) => builder =>
    {
        builder.OpenComponent<CascadingValue<TOwner>>(0);
        builder.AddAttribute(1, "Value", owner);
        builder.AddAttribute(2, "IsFixed", true);
        builder.AddAttribute(3, "ChildContent", content);
        builder.CloseComponent();
    };
}

/// <summary>A select of the DataSource items.</summary>
public class SfDropDownList<TValue, TItem> : ComponentBase, IFieldOwner
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public IEnumerable<TItem>? DataSource { get; set; }
    [Parameter] public Dictionary<string, object>? HtmlAttributes { get; set; }
    [Parameter] public TValue? Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }

    private readonly Picker<TValue> picker = new();

    void IFieldOwner.SetFields(string? text, string? value)
    {
        (picker.TextField, picker.ValueField) = (text, value);
        StateHasChanged();
    }

    void IFieldOwner.SetEvents(object events) => picker.Events = events;

    protected override void OnParametersSet() => picker.Take(Value);

    private async Task ChangeAsync(ChangeEventArgs e, List<TItem> items)
    {
        if (!int.TryParse(e.Value as string, out var index) || index < 0 || index >= items.Count) return;
        var item = items[index];
        var value = picker.Current = picker.Value(item);
        await ValueChanged.InvokeAsync(value!);
        if (picker.Events is DropDownListEvents<TValue, TItem> events)
            await events.ValueChange.InvokeAsync(new ChangeEventArgs<TValue, TItem> { Value = value!, ItemData = item });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var items = DataSource?.ToList() ?? new List<TItem>();
        var selected = items.FindIndex(i => Equals(picker.Value(i), picker.Current));
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "e-control-wrapper e-ddl e-input-group e-lib");
        builder.AddMultipleAttributes(2, HtmlAttributes);
        // A native select element takes the place of Syncfusion's popup list. So none of that
        // list's filtering, templates or item layout is drawn, and the browser's own select
        // handles the keyboard.
        builder.OpenElement(3, "select");
        builder.AddAttribute(4, "class", "e-dropdownlist e-input");
        builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ChangeAsync(e, items)));
        if (selected < 0)
        {
            builder.OpenElement(6, "option");
            builder.AddAttribute(7, "value", "");
            builder.AddAttribute(8, "selected", true);
            builder.CloseElement();
        }
        for (var i = 0; i < items.Count; i++)
        {
            builder.OpenElement(9, "option");
            builder.AddAttribute(10, "value", i.ToString());
            builder.AddAttribute(11, "selected", i == selected);
            builder.AddContent(12, picker.Text(items[i]));
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddContent(13, Picker<TValue>.Cascade(this, ChildContent));
        builder.CloseElement();
    }
}

/// <summary>
/// A text input that, from MinLength characters on, asks its adaptor for items containing the
/// text and lists them; picking one sets the value to the item's value field.
/// </summary>
public class SfAutoComplete<TValue, TItem> : ComponentBase, IFieldOwner, IDataOwner
{
    /// <summary>
    /// Autofill is accepted but never read. In Syncfusion it completes the input with the first
    /// suggested item while the user types.
    /// </summary>
    [Parameter] public bool Autofill { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public int MinLength { get; set; } = 1;
    [Parameter] public string? Placeholder { get; set; }
    [Parameter] public bool ShowClearButton { get; set; }
    [Parameter] public TValue? Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }

    private readonly Picker<TValue> picker = new();
    private SfDataManager? manager;
    private ElementReference input;
    private List<TItem> items = new();
    private string? typed, picked;
    private bool open;
    private int reads;

    void IFieldOwner.SetFields(string? text, string? value) => (picker.TextField, picker.ValueField) = (text, value);
    void IFieldOwner.SetEvents(object events) => picker.Events = events;
    void IDataOwner.Register(SfDataManager dataManager) => manager = dataManager;
    Task IDataOwner.ReloadAsync(Query? query) => SearchAsync(typed ?? string.Empty);

    public async Task FocusAsync() => await input.FocusAsync();

    protected override void OnParametersSet()
    {
        var before = picker.Current;
        picker.Take(Value);
        if (!Equals(before, picker.Current)) (typed, picked) = (null, null);
    }

    private async Task SearchAsync(string text)
    {
        typed = text;
        var read = ++reads;
        if (manager is null || text.Length < MinLength)
        {
            open = false;
            return;
        }
        var request = new DataManagerRequest
        {
            RequiresCounts = true,
            Where = new() { new WhereFilter { Field = picker.TextField, Operator = "contains", value = text } },
        };
        var (found, _) = await manager.ReadAsync(request);
        if (read != reads) return;
        items = found.OfType<TItem>().ToList();
        open = true;
    }

    private Task PickAsync(TItem? item)
    {
        (typed, picked, open) = (null, item is null ? null : picker.Text(item), false);
        return ChangeAsync(item is null ? default : picker.Value(item), item);
    }

    private async Task ChangeAsync(TValue? value, TItem? item)
    {
        picker.Current = value;
        await ValueChanged.InvokeAsync(value!);
        if (picker.Events is AutoCompleteEvents<TValue, TItem> events)
            await events.ValueChange.InvokeAsync(new ChangeEventArgs<TValue, TItem> { Value = value!, ItemData = item! });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var shown = typed ?? picked ?? picker.Current?.ToString();
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-control-wrapper e-autocomplete e-input-group e-lib");
        builder.AddAttribute(2, "style", "position:relative");
        builder.OpenElement(3, "input");
        builder.AddAttribute(4, "class", "e-autocomplete e-input");
        builder.AddAttribute(5, "autocomplete", "off");
        builder.AddAttribute(6, "placeholder", Placeholder);
        builder.AddAttribute(7, "value", shown);
        builder.AddAttribute(8, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SearchAsync(e.Value as string ?? string.Empty)));
        builder.AddAttribute(9, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, () => open = false));
        builder.AddElementReferenceCapture(10, r => input = r);
        builder.CloseElement();
        if (ShowClearButton && !string.IsNullOrEmpty(shown))
        {
            builder.OpenElement(11, "span");
            builder.AddAttribute(12, "class", "e-clear-icon");
            builder.AddAttribute(13, "title", "Clear");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PickAsync(default)));
            builder.AddContent(15, "\u00D7");
            builder.CloseElement();
        }
        if (open && items.Count > 0)
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "e-ddl e-popup e-popup-open");
            builder.AddAttribute(18, "style", "position:absolute;left:0;right:0;z-index:1000");
            builder.OpenElement(19, "ul");
            builder.AddAttribute(20, "class", "e-list-parent e-ul");
            foreach (var item in items)
            {
                builder.OpenElement(21, "li");
                builder.AddAttribute(22, "class", "e-list-item");
                // mousedown comes before the input's blur closes the list.
                builder.AddAttribute(23, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () => PickAsync(item)));
                builder.AddContent(24, picker.Text(item));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.AddContent(25, Picker<TValue>.Cascade(this, ChildContent));
        builder.CloseElement();
    }
}

/// <summary>A list of checkboxes over the adaptor's items; the value is the array of checked item values.</summary>
public class SfMultiSelect<TValue, TItem> : ComponentBase, IFieldOwner, IDataOwner
{
    /// <summary>
    /// AllowFiltering, EnableChangeOnBlur, EnableCloseOnSelect, EnableSelectionOrder and
    /// FilterBarPlaceholder are accepted but never read. No filter bar is drawn, the list stays
    /// open after each tick, and ValueChanged fires on every tick. Syncfusion's EnableChangeOnBlur
    /// instead fires the change once, when focus leaves the control.
    /// </summary>
    [Parameter] public bool AllowFiltering { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public bool EnableChangeOnBlur { get; set; }
    [Parameter] public bool EnableCloseOnSelect { get; set; }
    [Parameter] public bool EnableSelectionOrder { get; set; }
    [Parameter] public string? FilterBarPlaceholder { get; set; }
    /// <summary>
    /// VisualMode here has only Default and CheckBox, and Mode only adds a CSS class. The list
    /// always shows checkboxes and the header shows comma-joined names. In Syncfusion only CheckBox
    /// mode puts checkboxes in the list, and VisualMode also has Box and Delimiter.
    /// </summary>
    [Parameter] public VisualMode Mode { get; set; }
    [Parameter] public string? Placeholder { get; set; }
    [Parameter] public string? PopupHeight { get; set; }
    [Parameter] public bool ShowClearButton { get; set; }
    [Parameter] public bool ShowDropDownIcon { get; set; }
    [Parameter] public bool ShowSelectAll { get; set; }
    [Parameter] public TValue? Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }
    [Parameter] public string? Width { get; set; }

    private readonly Picker<TValue> picker = new();
    private SfDataManager? manager;
    private List<TItem> items = new();
    private bool open;

    void IFieldOwner.SetFields(string? text, string? value) => (picker.TextField, picker.ValueField) = (text, value);
    void IFieldOwner.SetEvents(object events) => picker.Events = events;
    void IDataOwner.Register(SfDataManager dataManager) => manager = dataManager;

    async Task IDataOwner.ReloadAsync(Query? query)
    {
        if (manager is null) return;
        items = (await manager.ReadAsync(new DataManagerRequest { RequiresCounts = true })).Items.OfType<TItem>().ToList();
        StateHasChanged();
    }

    protected override void OnParametersSet() => picker.Take(Value);

    protected override Task OnAfterRenderAsync(bool firstRender) =>
        firstRender ? ((IDataOwner)this).ReloadAsync(null) : Task.CompletedTask;

    private List<object?> Selected() => (picker.Current as IEnumerable)?.Cast<object?>().ToList() ?? new();

    private async Task ToggleAsync()
    {
        open = !open;
        if (open) await ((IDataOwner)this).ReloadAsync(null);
    }

    private async Task SetAsync(IEnumerable<object?> values)
    {
        var list = values.ToList();
        var element = typeof(TValue).GetElementType() ?? typeof(object);
        var array = Array.CreateInstance(element, list.Count);
        for (var i = 0; i < list.Count; i++) array.SetValue(list[i], i);
        var value = picker.Current = array is TValue v ? v : default;
        await ValueChanged.InvokeAsync(value!);
        if (picker.Events is MultiSelectEvents<TValue, TItem> events)
            await events.ValueChange.InvokeAsync(new MultiSelectChangeEventArgs<TValue> { IsInteracted = true, Value = value! });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var selected = Selected();
        var names = items.Where(i => selected.Contains(DataUtil.GetValue(i, picker.ValueField))).Select(i => picker.Text(i)).ToList();
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-control-wrapper e-multiselect e-input-group e-lib" + (Mode == VisualMode.CheckBox ? " e-checkbox" : ""));
        builder.AddAttribute(2, "style", $"width:{Width};position:relative");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "e-multi-select-wrapper");
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAsync));
        // Inside a label, the click would also tick the label's first box once the list shows.
        builder.AddEventPreventDefaultAttribute(20, "onclick", true);
        builder.OpenElement(6, "span");
        builder.AddAttribute(7, "class", names.Count > 0 ? "e-delim-values" : "e-searcher");
        builder.AddContent(8, names.Count > 0 ? string.Join(", ", names) : selected.Count > 0 ? $"{selected.Count} selected" : Placeholder);
        builder.CloseElement();
        if (ShowDropDownIcon)
        {
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "e-input-group-icon e-ddl-icon");
            builder.AddContent(11, " \u25BE");
            builder.CloseElement();
        }
        builder.CloseElement();
        if (open)
        {
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "e-popup e-multi-select-list-wrapper e-popup-open");
            builder.AddAttribute(14, "style", $"max-height:{PopupHeight};overflow:auto;position:absolute;left:0;right:0;z-index:1000");
            builder.OpenElement(15, "ul");
            builder.AddAttribute(16, "class", "e-list-parent e-ul");
            if (ShowSelectAll)
            {
                var all = items.Count > 0 && items.All(i => selected.Contains(DataUtil.GetValue(i, picker.ValueField)));
                builder.AddContent(17, Check("e-selectall-parent", "Select All", all,
                    () => SetAsync(all ? Enumerable.Empty<object?>() : items.Select(i => DataUtil.GetValue(i, picker.ValueField)))));
            }
            foreach (var item in items)
            {
                var value = DataUtil.GetValue(item, picker.ValueField);
                var on = selected.Contains(value);
                builder.AddContent(18, Check("e-list-item", picker.Text(item), on,
                    () => SetAsync(on ? selected.Where(v => !Equals(v, value)) : selected.Append(value))));
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.AddContent(19, Picker<TValue>.Cascade(this, ChildContent));
        builder.CloseElement();
    }

    private RenderFragment Check(string cssClass, string? text, bool on, Func<Task> change) => builder =>
    {
        builder.OpenElement(0, "li");
        builder.AddAttribute(1, "class", cssClass);
        builder.AddAttribute(2, "style", "list-style:none");
        builder.OpenElement(3, "label");
        builder.OpenElement(4, "input");
        builder.AddAttribute(5, "type", "checkbox");
        builder.AddAttribute(6, "checked", on);
        builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, change));
        builder.CloseElement();
        builder.AddContent(8, " " + text);
        builder.CloseElement();
        builder.CloseElement();
    };
}

public class DropDownListFieldSettings : ComponentBase
{
    [CascadingParameter] internal IFieldOwner? Owner { get; set; }
    [Parameter] public string? Text { get; set; }
    [Parameter] public string? Value { get; set; }

    protected override void OnInitialized() => Owner?.SetFields(Text, Value);
}

public class AutoCompleteFieldSettings : DropDownListFieldSettings { }

public class MultiSelectFieldSettings : DropDownListFieldSettings { }

public class DropDownListEvents<TValue, TItem> : ComponentBase
{
    [CascadingParameter] internal IFieldOwner? Owner { get; set; }
    [Parameter] public EventCallback<ChangeEventArgs<TValue, TItem>> ValueChange { get; set; }

    protected override void OnInitialized() => Owner?.SetEvents(this);
}

public class AutoCompleteEvents<TValue, TItem> : DropDownListEvents<TValue, TItem> { }

public class MultiSelectEvents<TValue, TItem> : ComponentBase
{
    [CascadingParameter] internal IFieldOwner? Owner { get; set; }
    [Parameter] public EventCallback<MultiSelectChangeEventArgs<TValue>> ValueChange { get; set; }

    protected override void OnInitialized() => Owner?.SetEvents(this);
}

/// <summary>
/// Carries only Value and ItemData. Syncfusion's ChangeEventArgs also reports the previous item,
/// whether the user made the change, and the browser event.
/// </summary>
public class ChangeEventArgs<TValue, TItem>
{
    public TValue Value { get; set; } = default!;
    public TItem ItemData { get; set; } = default!;
}

public class MultiSelectChangeEventArgs<TValue>
{
    public bool IsInteracted { get; set; }
    public TValue Value { get; set; } = default!;
}

public enum VisualMode { Default, CheckBox }
