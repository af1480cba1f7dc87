// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// SfDashboardLayout is a static CSS grid of Columns equal columns whose rows are a column's width
// divided by CellAspectRatio; each DashboardLayoutPanel takes its Row/Column and SizeX/SizeY cells.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using static System.FormattableString;

namespace Syncfusion.Blazor.Layouts;

public class SfDashboardLayout : ComponentBase
{
    /// <summary>
    /// AllowDragging, AllowFloating and AllowResizing are ignored in this stub, so each panel stays
    /// at its Row, Column and size. In Syncfusion's layout, these let the user drag and resize
    /// panels, and floating moves panels up into empty rows above them.
    /// </summary>
    [Parameter] public bool AllowDragging { get; set; }
    [Parameter] public bool AllowFloating { get; set; }
    [Parameter] public bool AllowResizing { get; set; }
    [Parameter] public double CellAspectRatio { get; set; } = 1;
    /// <summary>Column and row gaps in pixels.</summary>
    [Parameter] public double[]? CellSpacing { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public int Columns { get; set; } = 1;
    /// <summary>A media condition such as "max-width:900px" under which the panels are stacked.</summary>
    [Parameter] public string? MediaQuery { get; set; }

    readonly string id = "e-dashboard-" + Guid.NewGuid().ToString("N")[..8];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        double gapX = CellSpacing?.ElementAtOrDefault(0) ?? 0, gapY = CellSpacing?.ElementAtOrDefault(1) ?? gapX;
        int columns = Math.Max(1, Columns);
        double ratio = CellAspectRatio > 0 ? CellAspectRatio : 1;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", id);
        builder.AddAttribute(2, "class", "e-dashboardlayout e-control");
        builder.AddAttribute(3, "style", "container-type:inline-size;width:100%");
        if (!string.IsNullOrWhiteSpace(MediaQuery))
            builder.AddMarkupContent(4, $"<style>@media ({MediaQuery.Replace("<", "")}) {{ #{id} .e-panel {{ grid-column: 1 / -1 !important; grid-row: auto / span var(--e-size-y) !important; }} }}</style>");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "e-dashboard-grid");
        builder.AddAttribute(7, "style", Invariant($"display:grid;grid-template-columns:repeat({columns},minmax(0,1fr));column-gap:{gapX}px;row-gap:{gapY}px;grid-auto-rows:calc((100cqw - {(columns - 1) * gapX}px) / {columns} / {ratio})"));
        builder.AddContent(8, ChildContent);
        builder.CloseElement();
        builder.CloseElement();
    }
}

public class DashboardLayoutPanels : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

/// <summary>A panel: its header (when given) over its content. Outside a layout it is a plain block.</summary>
public class DashboardLayoutPanel : ComponentBase
{
    [Parameter] public int Column { get; set; }
    [Parameter] public RenderFragment? ContentTemplate { get; set; }
    [Parameter] public string? CssClass { get; set; }
    [Parameter] public RenderFragment? HeaderTemplate { get; set; }
    [Parameter] public int Row { get; set; }
    [Parameter] public int SizeX { get; set; } = 1;
    [Parameter] public int SizeY { get; set; } = 1;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", $"e-panel {CssClass}".Trim());
        builder.AddAttribute(2, "style", $"grid-column:{Column + 1} / span {Math.Max(1, SizeX)};grid-row:{Row + 1} / span {Math.Max(1, SizeY)};--e-size-y:{Math.Max(1, SizeY)};min-width:0;min-height:0");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "e-panel-container");
        builder.AddAttribute(5, "style", "display:flex;flex-direction:column;height:100%");
        if (HeaderTemplate != null)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "e-panel-header");
            builder.AddContent(8, HeaderTemplate);
            builder.CloseElement();
        }
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "e-panel-content");
        builder.AddAttribute(11, "style", "flex:1;min-height:0");
        builder.AddContent(12, ContentTemplate);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
