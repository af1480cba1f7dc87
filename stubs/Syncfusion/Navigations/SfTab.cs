// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// SfTab renders its items twice: once as the header strip, once for the selected item's content
// (the other items' content is not rendered).
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Navigations;

/// <summary>
/// Only Dynamic exists in this stub. Syncfusion's ContentLoad also has Init and Demand.
/// </summary>
public enum ContentLoad { Dynamic }

public class SelectEventArgs
{
    public int SelectedIndex { get; set; }
}

/// <summary>One rendering of a tab's items: the header strip or the content.</summary>
internal sealed record TabPass(SfTab Tab, bool IsHeader)
{
    public List<TabItem> Items { get; } = new();
}

public class SfTab : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public string? CssClass { get; set; }
    /// <summary>
    /// EnablePersistence is ignored in this stub, so the selection is not kept across page reloads
    /// as Syncfusion's tab keeps it.
    /// </summary>
    [Parameter] public bool EnablePersistence { get; set; }
    [Parameter] public string? Height { get; set; }
    /// <summary>
    /// LoadOn is ignored in this stub. The content pass always renders only the selected item's
    /// content, which matches Syncfusion's Dynamic mode but not Init, where every item's content is
    /// rendered up front.
    /// </summary>
    [Parameter] public ContentLoad LoadOn { get; set; }
    /// <summary>
    /// OverflowMode is ignored in this stub, and the header strip simply scrolls sideways.
    /// Syncfusion's scrollable mode adds arrow buttons for scrolling the headers.
    /// </summary>
    [Parameter] public OverflowMode OverflowMode { get; set; }
    /// <summary>Applied when its value changes; the user's clicks change the selection in between.</summary>
    [Parameter] public int SelectedItem { get; set; }

    internal TabEvents? Events { get; set; }
    internal int Selected { get; private set; }
    int? lastSelectedItem;
    TabPass? header, content;

    protected override void OnInitialized()
    {
        header = new TabPass(this, true);
        content = new TabPass(this, false);
    }

    protected override void OnParametersSet()
    {
        if (lastSelectedItem != SelectedItem)
            Selected = (lastSelectedItem = SelectedItem).Value;
    }

    internal async Task Select(int index)
    {
        if (index == Selected)
            return;
        Selected = index;
        StateHasChanged();
        await (Events?.Selected.InvokeAsync(new SelectEventArgs { SelectedIndex = index }) ?? Task.CompletedTask);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", $"e-tab {CssClass}".Trim());
        builder.AddAttribute(2, "style", $"display:flex;flex-direction:column;{(Height is null ? "" : $"height:{Height};")}");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "e-tab-header e-toolbar");
        builder.AddAttribute(5, "role", "tablist");
        builder.AddAttribute(6, "style", "display:flex;overflow-x:auto;flex-shrink:0");
        Pass(builder, 7, header);
        builder.CloseElement();
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "e-content");
        builder.AddAttribute(13, "style", "flex:1;min-height:0;overflow:auto");
        Pass(builder, 14, content);
        builder.CloseElement();
        builder.CloseElement();
    }

    void Pass(RenderTreeBuilder builder, int sequence, TabPass? pass)
    {
        builder.OpenComponent<CascadingValue<TabPass>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Value", pass);
        builder.AddComponentParameter(sequence + 2, "IsFixed", true);
        builder.AddComponentParameter(sequence + 3, "ChildContent", ChildContent);
        builder.CloseComponent();
    }
}

public class TabEvents : ComponentBase
{
    [CascadingParameter] TabPass? Pass { get; set; }
    [Parameter] public EventCallback<SelectEventArgs> Selected { get; set; }

    protected override void OnParametersSet()
    {
        if (Pass != null)
            Pass.Tab.Events = this;
    }
}

public class TabItems : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

public class TabItem : ComponentBase, IDisposable
{
    [CascadingParameter] TabPass? Pass { get; set; }
    [Parameter] public RenderFragment? ContentTemplate { get; set; }
    [Parameter] public RenderFragment? HeaderTemplate { get; set; }

    protected override void OnInitialized() => Pass?.Items.Add(this);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Pass is null)
            return;
        var index = Pass.Items.IndexOf(this);
        var active = index == Pass.Tab.Selected;
        if (Pass.IsHeader)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-toolbar-item" + (active ? " e-active" : ""));
            builder.AddAttribute(2, "role", "tab");
            builder.AddAttribute(3, "aria-selected", active ? "true" : "false");
            builder.AddAttribute(4, "style", "cursor:pointer;padding:.5em 1em;" + (active ? "border-bottom:2px solid currentColor" : ""));
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Pass.Tab.Select(index)));
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "e-tab-wrap");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "e-tab-text");
            builder.AddContent(10, HeaderTemplate);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (active)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "e-item e-active");
            builder.AddAttribute(13, "role", "tabpanel");
            builder.AddAttribute(14, "style", "height:100%");
            builder.AddContent(15, ContentTemplate);
            builder.CloseElement();
        }
    }

    public void Dispose() => Pass?.Items.Remove(this);
}
