// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Data;

namespace Syncfusion.Blazor.Lists;

/// <summary>
/// A list of items from DataSource or from the child SfDataManager's adaptor, each drawn with the
/// item template, grouped under group headers when the field settings name a GroupBy field.
/// </summary>
public class SfListView<TValue> : ComponentBase, IDataOwner
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public string? CssClass { get; set; }
    [Parameter] public IEnumerable<TValue>? DataSource { get; set; }
    /// <summary>
    /// EnableVirtualization is ignored in this stub, which renders every item. In Syncfusion's list
    /// view, setting it renders only the items in view and adds more as the list scrolls.
    /// </summary>
    [Parameter] public bool EnableVirtualization { get; set; }
    [Parameter] public string? Header { get; set; }
    [Parameter] public string? HeaderTitle { get; set; }
    [Parameter] public string? Height { get; set; }
    [Parameter] public Query? Query { get; set; }
    [Parameter] public bool ShowHeader { get; set; }

    public SfDataManager? DataManager { get; private set; }

    internal ListViewFieldSettings<TValue>? Fields { get; set; }
    internal ListViewTemplates<TValue>? Templates { get; set; }

    private List<TValue>? read;

    void IDataOwner.Register(SfDataManager dataManager) => DataManager = dataManager;

    async Task IDataOwner.ReloadAsync(Query? query)
    {
        if (DataManager is null) return;
        var (items, _) = await DataManager.ReadAsync(new DataManagerRequest { RequiresCounts = true, Params = (query ?? Query)?.Params });
        read = items.OfType<TValue>().ToList();
        StateHasChanged();
    }

    internal void Changed() => StateHasChanged();

    protected override Task OnAfterRenderAsync(bool firstRender) =>
        firstRender ? ((IDataOwner)this).ReloadAsync(Query) : Task.CompletedTask;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var items = (DataManager is null ? DataSource : read) ?? Enumerable.Empty<TValue>();
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", $"e-control e-listview e-lib {CssClass}".TrimEnd());
        builder.AddAttribute(2, "style", $"height:{Height};overflow:auto");
        builder.OpenComponent<CascadingValue<SfListView<TValue>>>(3);
        builder.AddAttribute(4, "Value", this);
        builder.AddAttribute(5, "IsFixed", true);
        builder.AddAttribute(6, "ChildContent", ChildContent);
        builder.CloseComponent();
        if (ShowHeader)
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "e-list-header");
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "e-headertext");
            builder.AddContent(11, Header ?? HeaderTitle);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.OpenElement(12, "ul");
        builder.AddAttribute(13, "class", "e-list-parent e-ul");
        var groupBy = Fields?.GroupBy;
        foreach (var group in items.GroupBy(i => DataUtil.GetValue(i, groupBy)))
        {
            if (groupBy is not null)
            {
                var model = new ComposedItemModel<TValue> { Text = group.Key?.ToString() };
                builder.OpenElement(14, "li");
                builder.AddAttribute(15, "class", "e-list-group-item");
                if (Templates?.GroupTemplate is { } groupTemplate) builder.AddContent(16, groupTemplate(model));
                else builder.AddContent(17, model.Text);
                builder.CloseElement();
            }
            foreach (var item in group)
            {
                builder.OpenElement(18, "li");
                builder.AddAttribute(19, "class", "e-list-item");
                builder.AddAttribute(20, "data-uid", DataUtil.GetValue(item, Fields?.Id)?.ToString());
                if (Templates?.Template is { } template) builder.AddContent(21, template(item));
                else
                {
                    builder.OpenElement(22, "span");
                    builder.AddAttribute(23, "class", "e-list-text");
                    builder.AddContent(24, DataUtil.GetValue(item, Fields?.Text) ?? item);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();
    }
}

public class ListViewFieldSettings<TValue> : ComponentBase
{
    [CascadingParameter] internal SfListView<TValue>? List { get; set; }
    [Parameter] public string? GroupBy { get; set; }
    [Parameter] public string? Id { get; set; }
    [Parameter] public string? Text { get; set; }

    protected override void OnInitialized()
    {
        if (List is null) return;
        List.Fields = this;
        List.Changed();
    }
}

public class ListViewTemplates<TValue> : ComponentBase
{
    [CascadingParameter] internal SfListView<TValue>? List { get; set; }
    [Parameter] public RenderFragment<ComposedItemModel<TValue>>? GroupTemplate { get; set; }
    [Parameter] public RenderFragment<TValue>? Template { get; set; }

    protected override void OnInitialized()
    {
        if (List is null) return;
        List.Templates = this;
        List.Changed();
    }
}

/// <summary>What a group header shows: the group's value.</summary>
public class ComposedItemModel<T>
{
    public string? Text { get; set; }
}
