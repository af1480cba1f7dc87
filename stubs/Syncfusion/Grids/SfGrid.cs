// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
using System.Collections;
using System.Globalization;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Data;

namespace Syncfusion.Blazor.Grids;

/// <summary>
/// A table of rows from DataSource or from the child SfDataManager's adaptor, drawn from the
/// GridColumns, with a pager, search, header sorting, group captions, inline editing and CSV export.
/// </summary>
public class SfGrid<TValue> : ComponentBase, IGrid, IDisposable
{
    /// <summary>
    /// Neither export flag is read in this stub, so both exports run regardless. Syncfusion exports
    /// only when the matching flag is true.
    /// </summary>
    [Parameter] public bool AllowExcelExport { get; set; }
    [Parameter] public bool AllowPdfExport { get; set; }
    [Parameter] public bool AllowGrouping { get; set; }
    [Parameter] public bool AllowSelection { get; set; } = true;
    [Parameter] public bool AllowSorting { get; set; }
    [Parameter] public bool AllowTextWrap { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public IEnumerable<TValue>? DataSource { get; set; }
    [Parameter] public bool EnableAltRow { get; set; }
    [Parameter] public bool EnableHover { get; set; } = true;
    /// <summary>
    /// Ignored here, so every row of the page is rendered. Syncfusion renders only the rows in view
    /// as the user scrolls.
    /// </summary>
    [Parameter] public bool EnableVirtualization { get; set; }
    [Parameter] public string? Height { get; set; }
    [Parameter] public Query? Query { get; set; }
    [Parameter] public double RowHeight { get; set; }

    [Inject] private IServiceProvider Services { get; set; } = default!;
    [Inject] private Microsoft.JSInterop.IJSRuntime JS { get; set; } = default!;

    private static readonly MethodInfo Clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic)!;

    private readonly GridConfig config = new();
    // Classes and cell styles the row events gave, per row object, so each event runs once per row.
    private readonly Dictionary<object, RowState> states = new(ReferenceEqualityComparer.Instance);
    private List<(object Item, int Level)> view = new();
    private SfDataManager? manager;
    private bool loaded, busy, disposed;
    private int page, total;
    private string? search;
    private Sort? sort;
    private object? selected;
    private TValue? editRow;
    private object? editOf;
    private EditContext? editContext;
    private IDisposable? validation;

    private sealed class RowState
    {
        public string? Class;
        public readonly Dictionary<GridColumn, string> Styles = new();
    }

    GridConfig IGrid.Config => config;

    void IGrid.Changed()
    {
        if (!disposed) StateHasChanged();
    }

    void IDataOwner.Register(SfDataManager dataManager) => manager = dataManager;

    Task IDataOwner.ReloadAsync(Query? query) => LoadAsync();

    private GridEvents<TValue>? Events => config.Events as GridEvents<TValue>;
    private bool Remote => manager?.Instance is not null;
    /// <summary>
    /// This stub pages at 50 rows even with no page settings. Syncfusion pages only when
    /// AllowPaging is true, and then defaults to 12 rows a page.
    /// </summary>
    private int PageSize => Math.Max(1, config.Page?.PageSize ?? 50);
    private bool Grouped => AllowGrouping && config.Group?.Columns is { Length: > 0 };
    private string? KeyField => config.Columns.FirstOrDefault(c => c.IsPrimaryKey)?.Field;

    public Task SearchAsync(string searchString)
    {
        search = searchString;
        page = 0;
        return LoadAsync();
    }

    public Task Refresh() => LoadAsync();

    public Task SetRowDataAsync(object key, TValue rowData)
    {
        var index = view.FindIndex(e => e.Item is TValue && Equals(DataUtil.GetValue(e.Item, KeyField), key));
        if (index >= 0)
        {
            states.Remove(view[index].Item);
            view[index] = (rowData!, view[index].Level);
            StateHasChanged();
        }
        return Task.CompletedTask;
    }

    public Task ShowSpinnerAsync() => Busy(true);
    public Task HideSpinnerAsync() => Busy(false);

    public Task ExportToExcelAsync(ExcelExportProperties excelExportProperties) => ExportAsync(excelExportProperties.FileName);
    /// <summary>
    /// Both exports write a CSV file here, whereas Syncfusion writes an Excel workbook for one and
    /// a PDF document for the other.
    /// </summary>
    public Task ExportToPdfAsync(PdfExportProperties pdfExportProperties) => ExportAsync(pdfExportProperties.FileName);

    /// <summary>Writes the shown rows' field columns as a CSV file (whatever the type asked for).</summary>
    private Task ExportAsync(string? fileName)
    {
        var columns = config.Columns.Where(c => c.Visible && c.Field is not null).ToList();
        return Charts.Draw.Download(JS, Path.GetFileNameWithoutExtension(fileName), view.Where(e => e.Item is TValue)
            .Select(e => columns.Select(c => DataUtil.GetValue(e.Item, c.Field))).Prepend(columns.Select(c => (object?)c.Field)));
    }

    public Task AddRecordAsync()
    {
        if (config.Edit is { AllowAdding: true })
        {
            StartEdit(Activator.CreateInstance<TValue>(), null);
            StateHasChanged();
        }
        return Task.CompletedTask;
    }

    public async Task EndEditAsync()
    {
        if (editRow is not { } row || editContext is null) return;
        if (!editContext.Validate())
        {
            StateHasChanged();
            return;
        }
        var isNew = editOf is null;
        if (await WriteAsync(a => isNew ? a.InsertAsync(manager!, row, null) : a.UpdateAsync(manager!, row, KeyField, null)))
        {
            CloseEdit();
            await LoadAsync();
        }
    }

    public Task CloseEditAsync()
    {
        CloseEdit();
        StateHasChanged();
        return Task.CompletedTask;
    }

    /// <summary>Deletes the selected row once OnActionBegin has not cancelled it.</summary>
    public async Task DeleteRecordAsync()
    {
        if (selected is not TValue row || config.Edit is not { AllowDeleting: true }) return;
        var args = new ActionEventArgs<TValue> { RequestType = Action.Delete, Data = row };
        // OnActionBegin fires in this stub only before a delete. Syncfusion also raises it before
        // paging, sorting, searching, grouping, adding and saving.
        if (Events is { } events) await events.OnActionBegin.InvokeAsync(args);
        if (args.Cancel) return;
        if (await WriteAsync(a => a.RemoveAsync(manager!, DataUtil.GetValue(row, KeyField) ?? row, KeyField, null)))
        {
            selected = null;
            await LoadAsync();
        }
    }

    public void Dispose()
    {
        disposed = true;
        validation?.Dispose();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender) return;
        if (Events is { } events) await events.OnLoad.InvokeAsync(null);
        if (Remote) await LoadAsync();
    }

    private Task Busy(bool value)
    {
        busy = value;
        StateHasChanged();
        return Task.CompletedTask;
    }

    /// <summary>Reads the current page from the adaptor; local rows are worked out at each render.</summary>
    private async Task LoadAsync()
    {
        if (Remote)
        {
            var request = new DataManagerRequest
            {
                Skip = page * PageSize,
                Take = PageSize,
                RequiresCounts = true,
                Params = Query?.Params,
                Search = search is null ? null : new() { new SearchFilter { Key = search } },
                Sorted = sort is null ? null : new() { sort },
                Group = Grouped ? config.Group!.Columns!.ToList() : null,
            };
            try
            {
                var (items, count) = await manager!.ReadAsync(request);
                total = count;
                view = Window(items, 0, int.MaxValue);
                states.Clear();
                loaded = true;
            }
            catch (Exception ex) when (Events?.OnActionFailure.HasDelegate == true)
            {
                await Events!.OnActionFailure.InvokeAsync(new FailureEventArgs { Error = ex });
            }
        }
        StateHasChanged();
    }

    private async Task<bool> WriteAsync(Func<IAdaptor, Task<object>> write)
    {
        try
        {
            if (manager?.Instance is { } adaptor) await write(adaptor);
            return true;
        }
        catch (Exception ex) when (Events?.OnActionFailure.HasDelegate == true)
        {
            await Events!.OnActionFailure.InvokeAsync(new FailureEventArgs { Error = ex });
            return false;
        }
    }

    private void Compute()
    {
        IEnumerable<TValue> rows = DataSource ?? Enumerable.Empty<TValue>();
        var text = search?.Trim();
        if (!string.IsNullOrEmpty(text)) rows = rows.Where(r => Matches(r, text));
        var sorts = sort is not null
            ? new List<Sort> { sort }
            : config.Sorts.Select(s => new Sort { Name = s.Field, Direction = s.Direction.ToString() }).ToList();
        if (sorts.Count > 0) rows = DataOperations.PerformSorting(rows, sorts);
        IEnumerable items = rows.ToList();
        total = ((IList)items).Count;
        if (Grouped)
            foreach (var field in config.Group!.Columns!) items = DataUtil.Group<TValue>(items, field, null, 0, null);
        view = Window(items.Cast<object>().ToList(), page * PageSize, PageSize);
    }

    private bool Matches(TValue row, string text)
    {
        var settings = config.Search;
        var fields = settings?.Fields ?? config.Columns.Where(c => c.Field is not null).Select(c => c.Field!).ToArray();
        var comparison = settings is { IgnoreCase: false } ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        return fields.Any(f => DataUtil.GetValue(row, f)?.ToString() is { } value &&
            (settings?.Operator == Operator.StartsWith ? value.StartsWith(text, comparison) : value.Contains(text, comparison)));
    }

    /// <summary>
    /// Flattens groups into caption and row entries. Local rows longer than a page are cut to the
    /// page's rows; an adaptor's rows are shown as it gives them.
    /// </summary>
    private static List<(object, int)> Window(List<object> items, int skip, int take)
    {
        var leaves = items.Sum(i => i is Grouping g ? g.Count : 1);
        var (from, to) = leaves > take ? (skip, skip + take) : (0, int.MaxValue);
        var leaf = 0;
        void Add(IEnumerable<object> source, int level, List<(object, int)> into)
        {
            foreach (var item in source)
            {
                if (item is Grouping group)
                {
                    var inner = new List<(object, int)>();
                    Add(group.Items, level + 1, inner);
                    if (inner.Count == 0) continue;
                    into.Add((group, level));
                    into.AddRange(inner);
                }
                else
                {
                    if (leaf >= from && leaf < to) into.Add((item, level));
                    leaf++;
                }
            }
        }
        var list = new List<(object, int)>();
        Add(items, 0, list);
        return list;
    }

    private Task GoAsync(int to)
    {
        page = to;
        return LoadAsync();
    }

    private Task SortAsync(GridColumn column)
    {
        // Each click goes ascending, descending, then unsorted.
        sort = sort is null || sort.Name != column.Field ? new Sort { Name = column.Field, Direction = "Ascending" }
            : sort.Direction == "Ascending" ? new Sort { Name = column.Field, Direction = "Descending" }
            : null;
        page = 0;
        return LoadAsync();
    }

    private async Task ClickAsync(TValue row)
    {
        if (AllowSelection) selected = row;
        if (Events is { } events) await events.OnRecordClick.InvokeAsync(new RecordClickEventArgs<TValue> { RowData = row });
    }

    private async Task CommandAsync(GridCommandColumn command, TValue row)
    {
        if (Events is { } events)
            await events.CommandClicked.InvokeAsync(new CommandClickEventArgs<TValue> { CommandColumn = command, RowData = row });
        switch (command.Type)
        {
            case CommandButtonType.Edit: BeginEdit(row); break;
            case CommandButtonType.Delete: selected = row; await DeleteRecordAsync(); break;
            case CommandButtonType.Save: await EndEditAsync(); break;
            case CommandButtonType.Cancel: await CloseEditAsync(); break;
        }
    }

    private void BeginEdit(TValue row)
    {
        if (config.Edit is { AllowEditing: true }) StartEdit((TValue)Clone.Invoke(row, null)!, row);
    }

    /// <summary>Edits a copy of the row, validated by its data annotations.</summary>
    private void StartEdit(TValue row, object? original)
    {
        CloseEdit();
        editRow = row;
        editOf = original;
        editContext = new EditContext(row!);
        validation = editContext.EnableDataAnnotationsValidation(Services);
        editContext.OnValidationStateChanged += (_, _) => StateHasChanged();
    }

    private void CloseEdit()
    {
        validation?.Dispose();
        validation = null;
        editRow = default;
        editOf = null;
        editContext = null;
    }

    private void SetField(PropertyInfo property, object? value)
    {
        var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
        try
        {
            property.SetValue(editRow, value is string text && type != typeof(string)
                ? text.Length == 0 ? null : Convert.ChangeType(text, type, CultureInfo.CurrentCulture)
                : value);
        }
        catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException)
        {
            return;
        }
        editContext?.NotifyFieldChanged(new FieldIdentifier(editRow!, property.Name));
    }

    private RowState State(TValue row)
    {
        if (states.TryGetValue(row!, out var state)) return state;
        states[row!] = state = new RowState();
        var args = new RowDataBoundEventArgs<TValue> { Data = row };
        Events?.RowDataBound.InvokeAsync(args);
        if (args.Row.Classes.Count > 0) state.Class = string.Join(" ", args.Row.Classes);
        return state;
    }

    private string CellStyle(RowState state, TValue row, GridColumn column)
    {
        if (!state.Styles.TryGetValue(column, out var style))
        {
            var args = new QueryCellInfoEventArgs<TValue> { Column = column, Data = row };
            Events?.QueryCellInfo.InvokeAsync(args);
            state.Styles[column] = style = string.Concat(args.Cell.Styles.Select(s => s.TrimEnd(';') + ";"));
        }
        return Align(column) + style;
    }

    private string Align(GridColumn column) => $"text-align:{column.TextAlign.ToString().ToLowerInvariant()};" +
        (AllowTextWrap ? "white-space:normal;" : "white-space:nowrap;overflow:hidden;text-overflow:ellipsis;");

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!Remote) Compute();
        var columns = config.Columns.Where(c => c.Visible).ToList();

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-control e-grid e-lib" + (EnableHover ? " e-gridhover" : "") + (AllowTextWrap ? " e-wrap" : ""));
        builder.AddAttribute(2, "style", $"height:{Height};display:flex;flex-direction:column");
        builder.OpenComponent<CascadingValue<SfGrid<TValue>>>(3);
        builder.AddAttribute(4, "Value", this);
        builder.AddAttribute(5, "IsFixed", true);
        builder.AddAttribute(6, "ChildContent", ChildContent);
        builder.CloseComponent();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "e-gridcontent");
        builder.AddAttribute(9, "style", "flex:1 1 auto;overflow:auto;position:relative");
        builder.OpenElement(10, "table");
        builder.AddAttribute(11, "class", "e-table");
        builder.AddAttribute(12, "style", "width:100%;border-collapse:collapse;table-layout:fixed");
        builder.AddContent(13, Columns(columns));
        builder.OpenElement(14, "thead");
        builder.AddContent(15, Header(columns));
        builder.CloseElement();
        builder.OpenElement(16, "tbody");
        builder.AddContent(17, Body(columns));
        builder.CloseElement();
        builder.CloseElement();
        if (busy)
        {
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "e-spinner-pane e-spin-show");
            builder.AddAttribute(20, "style", "position:absolute;inset:0;background:rgba(255,255,255,.5)");
            builder.CloseElement();
        }
        builder.CloseElement();

        if (total > PageSize) builder.AddContent(21, Pager);
        builder.CloseElement();
    }

    /// <summary>Column widths are relative weights.</summary>
    private static RenderFragment Columns(List<GridColumn> columns) => builder =>
    {
        // Widths become shares of the table whatever their units: "100px" and "50%" trim to 100
        // and 50, a sum of 150, so the columns get 66.67% and 33.33%. Syncfusion instead applies a
        // pixel width as pixels and a percentage as a share of the grid.
        var weights = columns.Select(c => double.TryParse(c.Width?.TrimEnd('%', 'p', 'x'), NumberStyles.Float, CultureInfo.InvariantCulture, out var w) ? w : (double?)null).ToList();
        var known = weights.Where(w => w.HasValue).Select(w => w!.Value).ToList();
        var fallback = known.Count > 0 ? known.Average() : 1;
        var sum = weights.Sum(w => w ?? fallback);
        builder.OpenElement(0, "colgroup");
        foreach (var weight in weights)
        {
            builder.OpenElement(1, "col");
            if (sum > 0) builder.AddAttribute(2, "style", $"width:{((weight ?? fallback) / sum * 100).ToString("0.##", CultureInfo.InvariantCulture)}%");
            builder.CloseElement();
        }
        builder.CloseElement();
    };

    private RenderFragment Header(List<GridColumn> columns) => builder =>
    {
        builder.OpenElement(0, "tr");
        builder.AddAttribute(1, "class", "e-columnheader");
        foreach (var column in columns)
        {
            var sortable = AllowSorting && column.Field is not null && column.Commands.Count == 0;
            builder.OpenElement(2, "th");
            builder.AddAttribute(3, "class", "e-headercell" + (sortable ? " e-sortable" : ""));
            builder.AddAttribute(4, "style", Align(column));
            if (sortable) builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SortAsync(column)));
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "e-headertext");
            if (column.HeaderTemplate is not null) builder.AddContent(8, column.HeaderTemplate);
            else if (column.Commands.Count == 0) builder.AddContent(9, column.Field);
            builder.CloseElement();
            if (sort is not null && sort.Name == column.Field)
            {
                builder.OpenElement(10, "span");
                builder.AddAttribute(11, "class", "e-icons " + (sort.Direction == "Ascending" ? "e-ascending" : "e-descending"));
                builder.AddContent(12, sort.Direction == "Ascending" ? " \u25B2" : " \u25BC");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    };

    private RenderFragment Body(List<GridColumn> columns) => builder =>
    {
        if (editRow is not null && editOf is null) builder.AddContent(0, EditRows(columns));
        var alternate = false;
        foreach (var (item, level) in view)
        {
            if (item is Grouping group)
            {
                var context = new CaptionTemplateContext { Key = group.Key, Count = group.Count };
                // The default caption here reads "Field: Key (Count)". Syncfusion's default
                // caption shows the field and key followed by an item count, such as "- 2 items".
                RenderFragment caption = config.Group?.CaptionTemplate?.Invoke(context) ?? (b => b.AddContent(0, $"{group.Field}: {group.Key} ({group.Count})"));
                builder.AddContent(1, FullRow("e-groupcaptionrow", caption, columns.Count, $"padding-left:{level * 16}px"));
            }
            else if (editRow is not null && ReferenceEquals(item, editOf)) builder.AddContent(2, EditRows(columns));
            else
            {
                builder.AddContent(3, Row((TValue)item, columns, alternate));
                alternate = !alternate;
            }
        }
        if (view.Count == 0 && editRow is null && (manager is null || loaded))
        {
            RenderFragment empty = config.Templates?.EmptyRecordTemplate?.Invoke(new EmptyRecordTemplateContext()) ?? (b => b.AddContent(0, "No records to display"));
            builder.AddContent(4, FullRow("e-emptyrow", empty, columns.Count, null));
        }
    };

    private static RenderFragment FullRow(string cssClass, RenderFragment content, int span, string? style) => builder =>
    {
        builder.OpenElement(0, "tr");
        builder.AddAttribute(1, "class", cssClass);
        builder.OpenElement(2, "td");
        builder.AddAttribute(3, "colspan", Math.Max(1, span));
        builder.AddAttribute(4, "style", style);
        builder.AddContent(5, content);
        builder.CloseElement();
        builder.CloseElement();
    };

    private RenderFragment Row(TValue row, List<GridColumn> columns, bool alternate) => builder =>
    {
        var state = State(row);
        builder.OpenElement(0, "tr");
        builder.AddAttribute(1, "class", "e-row" + (EnableAltRow && alternate ? " e-altrow" : "") +
            (ReferenceEquals(row, selected) ? " e-active" : "") + (state.Class is null ? "" : " " + state.Class));
        if (RowHeight > 0) builder.AddAttribute(2, "style", $"height:{RowHeight.ToString(CultureInfo.InvariantCulture)}px");
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ClickAsync(row)));
        builder.AddAttribute(4, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            if (config.Edit is { AllowEditOnDblClick: true }) BeginEdit(row);
        }));
        foreach (var column in columns)
        {
            builder.OpenElement(5, "td");
            builder.AddAttribute(6, "class", "e-rowcell");
            builder.AddAttribute(7, "style", CellStyle(state, row, column));
            if (column.Commands.Count > 0) builder.AddContent(8, Commands(column, row, false));
            else if (column.Template is not null) builder.AddContent(9, column.Template(row!));
            else builder.AddContent(10, DataUtil.GetValue(row, column.Field));
            builder.CloseElement();
        }
        builder.CloseElement();
    };

    private RenderFragment Commands(GridColumn column, TValue row, bool editing) => builder =>
    {
        foreach (var command in column.Commands)
        {
            if ((command.Type is CommandButtonType.Save or CommandButtonType.Cancel) != editing) continue;
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", $"e-btn e-icon-btn {command.ButtonOption?.CssClass}".TrimEnd());
            builder.AddAttribute(3, "title", command.Title ?? command.Type.ToString());
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CommandAsync(command, row)));
            builder.AddEventStopPropagationAttribute(5, "onclick", true);
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", $"e-btn-icon {command.ButtonOption?.IconCss}".TrimEnd());
            builder.CloseElement();
            builder.CloseElement();
        }
    };

    /// <summary>The edited row, with the edit settings' header and footer and the validation messages.</summary>
    private RenderFragment EditRows(List<GridColumn> columns) => builder =>
    {
        var row = editRow!;
        builder.OpenComponent<CascadingValue<EditContext>>(0);
        builder.AddAttribute(1, "Value", editContext);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            if (config.Edit?.HeaderTemplate is { } header) content.AddContent(0, FullRow("e-editedrow e-edit-header", header(row), columns.Count, null));
            content.OpenElement(1, "tr");
            content.AddAttribute(2, "class", "e-editedrow e-inline-edit");
            foreach (var column in columns)
            {
                content.OpenElement(3, "td");
                content.AddAttribute(4, "class", "e-rowcell");
                content.AddAttribute(5, "style", Align(column));
                content.AddContent(6, Editor(column, row));
                content.CloseElement();
            }
            content.CloseElement();
            var messages = editContext!.GetValidationMessages().ToList();
            if (messages.Count > 0)
                content.AddContent(7, FullRow("e-editedrow e-error", b =>
                {
                    foreach (var message in messages)
                    {
                        b.OpenElement(0, "div");
                        b.AddAttribute(1, "class", "validation-message");
                        b.AddContent(2, message);
                        b.CloseElement();
                    }
                }, columns.Count, null));
            if (config.Edit?.FooterTemplate is { } footer) content.AddContent(8, FullRow("e-editedrow e-edit-footer", footer(row), columns.Count, null));
        }));
        builder.CloseComponent();
    };

    private RenderFragment Editor(GridColumn column, TValue row) => builder =>
    {
        var property = column.Field is null || column.IsPrimaryKey ? null : row!.GetType().GetProperty(column.Field);
        if (column.Commands.Count > 0) builder.AddContent(0, Commands(column, row, true));
        else if (column.EditTemplate is not null) builder.AddContent(1, column.EditTemplate(row!));
        else if (property is { CanWrite: true })
        {
            var isBool = property.PropertyType == typeof(bool);
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "class", isBool ? "e-checkbox" : "e-input e-field");
            builder.AddAttribute(4, "name", column.Field);
            if (isBool)
            {
                builder.AddAttribute(5, "type", "checkbox");
                builder.AddAttribute(6, "checked", property.GetValue(row) is true);
            }
            else builder.AddAttribute(7, "value", Convert.ToString(property.GetValue(row), CultureInfo.CurrentCulture));
            builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetField(property, e.Value)));
            builder.CloseElement();
        }
        else if (column.Template is not null) builder.AddContent(9, column.Template(row!));
        else builder.AddContent(10, DataUtil.GetValue(row, column.Field));
    };

    private void Pager(RenderTreeBuilder builder)
    {
        var pages = (total + PageSize - 1) / PageSize;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-gridpager e-pager");
        builder.AddContent(2, PagerButton("e-prev", "Previous page", "\u2039", page > 0, page - 1));
        builder.OpenElement(3, "span");
        builder.AddAttribute(4, "class", "e-pagecountmsg");
        builder.AddContent(5, $" {page + 1} / {pages} ({total}) ");
        builder.CloseElement();
        builder.AddContent(6, PagerButton("e-next", "Next page", "\u203A", page < pages - 1, page + 1));
        builder.CloseElement();
    }

    private RenderFragment PagerButton(string cssClass, string title, string text, bool enabled, int to) => builder =>
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", "e-btn e-flat " + cssClass);
        builder.AddAttribute(3, "title", title);
        builder.AddAttribute(4, "disabled", !enabled);
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoAsync(to)));
        builder.AddContent(6, text);
        builder.CloseElement();
    };
}
