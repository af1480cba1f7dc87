// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Inputs;

/// <summary>
/// A text input with an optional clear button. A change updates the bound value, tells a
/// cascading EditContext about the field named by ValueExpression, and raises ValueChange.
/// </summary>
public class SfTextBox : ComponentBase
{
    [Parameter] public bool Enabled { get; set; } = true;
    [Parameter] public string? ID { get; set; }
    [Parameter] public string? Placeholder { get; set; }
    [Parameter] public bool ShowClearButton { get; set; }
    [Parameter] public InputType Type { get; set; }
    [Parameter] public bool ValidateOnInput { get; set; }
    [Parameter] public string? Value { get; set; }
    [Parameter] public EventCallback<ChangedEventArgs> ValueChange { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public Expression<Func<string>>? ValueExpression { get; set; }
    [Parameter] public string? Width { get; set; }

    [CascadingParameter] private EditContext? EditContext { get; set; }

    private string? current, given, previous;

    private FieldIdentifier? Field => ValueExpression is null ? null : FieldIdentifier.Create(ValueExpression);

    protected override void OnParametersSet()
    {
        if (Value == given) return;
        current = previous = given = Value;
    }

    private async Task SetAsync(string? value)
    {
        if (value == current) return;
        current = value;
        await ValueChanged.InvokeAsync(value!);
        if (EditContext is not null && Field is { } field) EditContext.NotifyFieldChanged(field);
    }

    private async Task ChangeAsync(string? value)
    {
        var before = previous;
        previous = value;
        await SetAsync(value);
        if (value != before) await ValueChange.InvokeAsync(new ChangedEventArgs { Value = value, PreviousValue = before, IsInteracted = true });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var fieldClass = EditContext is not null && Field is { } field ? " " + EditContext.FieldCssClass(field) : "";
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "e-input-group e-control-wrapper" + (Enabled ? "" : " e-disabled"));
        builder.AddAttribute(2, "style", Width is null ? null : $"width:{Width}");
        builder.OpenElement(3, "input");
        builder.AddAttribute(4, "id", ID);
        builder.AddAttribute(5, "class", "e-control e-textbox e-lib e-input" + fieldClass);
        builder.AddAttribute(6, "type", Type.ToString().ToLowerInvariant());
        builder.AddAttribute(7, "placeholder", Placeholder);
        builder.AddAttribute(8, "disabled", !Enabled);
        builder.AddAttribute(9, "value", current);
        builder.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ChangeAsync(e.Value as string)));
        if (ValidateOnInput) builder.AddAttribute(11, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetAsync(e.Value as string)));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        if (ShowClearButton && Enabled && !string.IsNullOrEmpty(current))
        {
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "e-clear-icon");
            builder.AddAttribute(14, "title", "Clear");
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeAsync(string.Empty)));
            builder.AddContent(16, "\u00D7");
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}

public class ChangedEventArgs
{
    public string? Value { get; set; }
    public string? PreviousValue { get; set; }
    public bool IsInteracted { get; set; }
}

public class InputEventArgs
{
    public string? Value { get; set; }
}

/// <summary>
/// Only Text and Email exist in this stub. Syncfusion's InputType has more members, such as
/// Password and Number.
/// </summary>
public enum InputType { Text, Email }
