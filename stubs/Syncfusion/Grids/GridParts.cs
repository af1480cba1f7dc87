// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Data;

namespace Syncfusion.Blazor.Grids;

/// <summary>The grid as its configuration tags see it: they render nothing and register here.</summary>
internal interface IGrid : IDataOwner
{
    GridConfig Config { get; }
    void Changed();
}

internal sealed class GridConfig
{
    public readonly List<GridColumn> Columns = new();
    public readonly List<GridSortColumn> Sorts = new();
    public GridEditSettings? Edit;
    public GridPageSettings? Page;
    public GridGroupSettings? Group;
    public GridSearchSettings? Search;
    public GridTemplates? Templates;
    public object? Events;
}

/// <summary>Renders its child tags only.</summary>
public class GridColumns : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

public class GridColumn : ComponentBase, IDisposable
{
    [CascadingParameter] internal IGrid? Grid { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public RenderFragment<object>? EditTemplate { get; set; }
    [Parameter] public string? Field { get; set; }
    [Parameter] public RenderFragment? HeaderTemplate { get; set; }
    [Parameter] public bool IsPrimaryKey { get; set; }
    [Parameter] public RenderFragment<object>? Template { get; set; }
    [Parameter] public TextAlign TextAlign { get; set; }
    [Parameter] public bool Visible { get; set; } = true;
    [Parameter] public string? Width { get; set; }

    internal readonly List<GridCommandColumn> Commands = new();

    protected override void OnInitialized()
    {
        Grid?.Config.Columns.Add(this);
        Grid?.Changed();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ChildContent is null) return;
        builder.OpenComponent<CascadingValue<GridColumn>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "IsFixed", true);
        builder.AddAttribute(3, "ChildContent", ChildContent);
        builder.CloseComponent();
    }

    public void Dispose()
    {
        Grid?.Config.Columns.Remove(this);
        Grid?.Changed();
    }
}

public class GridCommandColumns : GridColumns { }

public class GridCommandColumn : ComponentBase
{
    [CascadingParameter] internal GridColumn? Column { get; set; }
    [Parameter] public CommandButtonOptions? ButtonOption { get; set; }
    [Parameter] public string? Title { get; set; }
    [Parameter] public CommandButtonType Type { get; set; }

    protected override void OnInitialized()
    {
        Column?.Commands.Add(this);
        Column?.Grid?.Changed();
    }
}

public class GridEditSettings : ComponentBase
{
    [CascadingParameter] internal IGrid? Grid { get; set; }
    [Parameter] public bool AllowAdding { get; set; }
    [Parameter] public bool AllowDeleting { get; set; }
    [Parameter] public bool AllowEditOnDblClick { get; set; } = true;
    [Parameter] public bool AllowEditing { get; set; }
    [Parameter] public RenderFragment<object>? FooterTemplate { get; set; }
    [Parameter] public RenderFragment<object>? HeaderTemplate { get; set; }
    [Parameter] public EditMode Mode { get; set; }
    [Parameter] public NewRowPosition NewRowPosition { get; set; }
    /// <summary>
    /// Nothing in this stub reads this flag, so a delete runs without asking. Syncfusion shows a
    /// confirmation dialog before deleting when it is true.
    /// </summary>
    [Parameter] public bool ShowDeleteConfirmDialog { get; set; }

    protected override void OnInitialized()
    {
        if (Grid is not null) Grid.Config.Edit = this;
    }
}

public class GridEvents<TValue> : ComponentBase
{
    [CascadingParameter] internal IGrid? Grid { get; set; }
    [Parameter] public EventCallback<CommandClickEventArgs<TValue>> CommandClicked { get; set; }
    [Parameter] public EventCallback<ActionEventArgs<TValue>> OnActionBegin { get; set; }
    [Parameter] public EventCallback<FailureEventArgs> OnActionFailure { get; set; }
    [Parameter] public EventCallback<object> OnLoad { get; set; }
    [Parameter] public EventCallback<RecordClickEventArgs<TValue>> OnRecordClick { get; set; }
    [Parameter] public EventCallback<QueryCellInfoEventArgs<TValue>> QueryCellInfo { get; set; }
    [Parameter] public EventCallback<RowDataBoundEventArgs<TValue>> RowDataBound { get; set; }

    protected override void OnInitialized()
    {
        if (Grid is not null) Grid.Config.Events = this;
    }
}

public class GridGroupSettings : ComponentBase
{
    [CascadingParameter] internal IGrid? Grid { get; set; }
    [Parameter] public RenderFragment<object>? CaptionTemplate { get; set; }
    [Parameter] public string[]? Columns { get; set; }
    /// <summary>
    /// Ignored in this stub. Syncfusion shows a drop area above the header, where columns can be
    /// dragged to group by them.
    /// </summary>
    [Parameter] public bool ShowDropArea { get; set; }

    protected override void OnInitialized()
    {
        if (Grid is null) return;
        Grid.Config.Group = this;
        Grid.Changed();
    }
}

public class GridPageSettings : ComponentBase
{
    [CascadingParameter] internal IGrid? Grid { get; set; }
    /// <summary>
    /// Syncfusion's default page size is 12, not 50.
    /// </summary>
    [Parameter] public int PageSize { get; set; } = 50;

    protected override void OnInitialized()
    {
        if (Grid is null) return;
        Grid.Config.Page = this;
        Grid.Changed();
    }
}

public class GridSearchSettings : ComponentBase
{
    [CascadingParameter] internal IGrid? Grid { get; set; }
    [Parameter] public string[]? Fields { get; set; }
    [Parameter] public bool IgnoreCase { get; set; }
    [Parameter] public Operator Operator { get; set; }

    protected override void OnInitialized()
    {
        if (Grid is not null) Grid.Config.Search = this;
    }
}

public class GridSortSettings : GridColumns { }

public class GridSortColumns : GridColumns { }

public class GridSortColumn : ComponentBase
{
    [CascadingParameter] internal IGrid? Grid { get; set; }
    [Parameter] public SortDirection Direction { get; set; }
    [Parameter] public string? Field { get; set; }

    protected override void OnInitialized()
    {
        Grid?.Config.Sorts.Add(this);
        Grid?.Changed();
    }
}

public class GridTemplates : ComponentBase
{
    [CascadingParameter] internal IGrid? Grid { get; set; }
    [Parameter] public RenderFragment<EmptyRecordTemplateContext>? EmptyRecordTemplate { get; set; }

    protected override void OnInitialized()
    {
        if (Grid is not null) Grid.Config.Templates = this;
    }
}

/// <summary>
/// Only Left and Center exist in this stub; Syncfusion's TextAlign also has Right and Justify.
/// </summary>
public enum TextAlign { Left, Center }

public enum SortDirection { Ascending, Descending }

/// <summary>
/// Only Normal exists here; Syncfusion's EditMode also offers Dialog and Batch.
/// </summary>
public enum EditMode { Normal }

/// <summary>
/// Only Top exists here; Syncfusion also has Bottom.
/// </summary>
public enum NewRowPosition { Top }

public enum CommandButtonType { None, Edit, Delete, Save, Cancel }

/// <summary>
/// Only Delete exists here, unlike Syncfusion's Action, which names many request types such as
/// sorting, paging, adding and saving.
/// </summary>
public enum Action { Delete }

public class CommandButtonOptions
{
    public string? CssClass { get; set; }
    public string? IconCss { get; set; }
}

public class ExcelExportProperties
{
    public string? FileName { get; set; }
}

public class PdfExportProperties
{
    public string? FileName { get; set; }
}

public class ActionEventArgs<T>
{
    public Action RequestType { get; set; }
    public T Data { get; set; } = default!;
    public bool Cancel { get; set; }
}

public class RowDataBoundEventArgs<T>
{
    public T Data { get; set; } = default!;
    public GridRowElement Row { get; } = new();
}

public class QueryCellInfoEventArgs<T>
{
    public GridColumn Column { get; set; } = default!;
    public T Data { get; set; } = default!;
    public GridCellElement Cell { get; } = new();
}

public class CommandClickEventArgs<T>
{
    public GridCommandColumn CommandColumn { get; set; } = default!;
    public T RowData { get; set; } = default!;
}

public class RecordClickEventArgs<T>
{
    public T RowData { get; set; } = default!;
}

public class FailureEventArgs
{
    public Exception? Error { get; set; }
}

public class CaptionTemplateContext
{
    public object? Key { get; set; }
    public int Count { get; set; }
}

public class EmptyRecordTemplateContext { }

/// <summary>The row being bound: classes added here go on its tr.</summary>
public class GridRowElement
{
    internal readonly List<string> Classes = new();
    public void AddClass(params string[] classNames) => Classes.AddRange(classNames);
}

/// <summary>The cell being bound: styles added here go on its td.</summary>
public class GridCellElement
{
    internal readonly List<string> Styles = new();
    public void AddStyle(params string[] styles) => Styles.AddRange(styles);
}
