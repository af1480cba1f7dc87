// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// SfSparkline draws a small SVG line of its points, with markers, data labels and native
// tooltips when its tags ask for them. The app reaches these types through this namespace.
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Charts;

/// <summary>
/// SparklineType has only Line here, and Markup draws a polyline whatever Type holds. Syncfusion's
/// SparklineType also offers Column, Area, WinLoss and Pie.
/// </summary>
public enum SparklineType { Line }
public enum SparklineValueType { Category }
public enum VisibleType { All, None }
public enum EdgeLabelMode { Shift }

public class SfSparkline<TValue> : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public IEnumerable<TValue>? DataSource { get; set; }
    [Parameter] public string? Fill { get; set; }
    [Parameter] public string? Height { get; set; }
    [Parameter] public double LineWidth { get; set; }
    [Parameter] public SparklineType Type { get; set; }
    [Parameter] public SparklineValueType ValueType { get; set; }
    [Parameter] public string? Width { get; set; }
    [Parameter] public string? XName { get; set; }
    [Parameter] public string? YName { get; set; }

    readonly ChartState state = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder) =>
        Draw.Chart(builder, "e-sparkline", Width, Height, state, ChildContent, Markup);

    string Markup()
    {
        const double W = 100, H = 30, pad = 4;
        var points = Draw.Points(DataSource, XName, YName);
        var axis = state.First<SparklineAxisSettings>();
        double min = axis?.MaxY > axis?.MinY ? axis.MinY : points.Select(p => p.Y).DefaultIfEmpty().Min();
        double max = axis?.MaxY > axis?.MinY ? axis.MaxY : points.Select(p => p.Y).DefaultIfEmpty().Max();
        if (max <= min) max = min + 1;
        double X(int i) => pad + (W - 2 * pad) * (points.Count == 1 ? 0.5 : (double)i / (points.Count - 1));
        double Y(double v) => H - pad - (H - 2 * pad) * (v - min) / (max - min);
        var color = Draw.Esc(Fill ?? Draw.Palette[0]);

        var sb = new StringBuilder($"<svg class=\"e-sparkline-svg\" viewBox=\"0 0 {W} {H}\" style=\"width:100%;display:block\">");
        sb.Append($"<polyline fill=\"none\" stroke=\"{color}\" stroke-width=\"{Draw.N(LineWidth > 0 ? LineWidth : 1)}\" vector-effect=\"non-scaling-stroke\" points=\"{string.Join(" ", points.Select((p, i) => $"{Draw.N(X(i))},{Draw.N(Y(p.Y))}"))}\"/>");
        var marker = state.First<SparklineMarkerSettings>();
        var label = state.First<SparklineDataLabelSettings>();
        var font = label?.Get<SparklineFont>();
        var tooltip = state.First<SparklineTooltipSettings<TValue>>();
        for (int i = 0; i < points.Count; i++)
        {
            var p = points[i];
            var shown = marker?.Visible?.Contains(VisibleType.All) == true;
            var r = shown ? Math.Max(1, marker!.Size / 2) : 3;
            var tip = tooltip?.Visible == true ? Draw.Tip(Draw.Fill(tooltip.Format, p, null)) : "";
            sb.Append($"<circle cx=\"{Draw.N(X(i))}\" cy=\"{Draw.N(Y(p.Y))}\" r=\"{Draw.N(r)}\" fill=\"{Draw.Esc(marker?.Fill ?? Fill ?? Draw.Palette[0])}\" fill-opacity=\"{(shown ? 1 : 0)}\">{tip}</circle>");
            if (label?.Visible?.Contains(VisibleType.All) == true)
                sb.Append($"<text x=\"{Draw.N(X(i))}\" y=\"{Draw.N(Y(p.Y) - r - 1)}\" text-anchor=\"middle\" font-size=\"6\" style=\"{Draw.Esc(Draw.Font("fill", font?.Color, null, font?.FontFamily))}\">{Draw.Esc(Draw.Fill(label.Format ?? "${point.y}", p, null))}</text>");
        }
        return sb.Append("</svg>").ToString();
    }
}

public class SparklineAxisSettings : ChartPart
{
    [Parameter] public double MaxY { get; set; }
    [Parameter] public double MinY { get; set; }
}

public class SparklineAxisLineSettings : ChartPart
{
    /// <summary>
    /// Visible is never read here, so no axis line is drawn. In Syncfusion, a visible axis line is
    /// drawn across the sparkline.
    /// </summary>
    [Parameter] public bool Visible { get; set; }
}

public class SparklineMarkerSettings : ChartPart
{
    [Parameter] public string? Fill { get; set; }
    [Parameter] public double Size { get; set; }
    [Parameter] public List<VisibleType>? Visible { get; set; }
}

public class SparklineDataLabelSettings : ChartPart
{
    /// <summary>
    /// EdgeLabelMode is never read, so labels at either end can run past the drawing. Syncfusion's
    /// Shift mode moves those labels inside the chart.
    /// </summary>
    [Parameter] public EdgeLabelMode EdgeLabelMode { get; set; }
    [Parameter] public string? Format { get; set; }
    [Parameter] public List<VisibleType>? Visible { get; set; }
}

public class SparklineDataLabelBorder : ChartPart
{
    [Parameter] public double Width { get; set; }
}

public class SparklineFont : ChartFont { }

public class SparklineTooltipSettings<TValue> : ChartPart
{
    [Parameter] public string? Fill { get; set; }
    [Parameter] public string? Format { get; set; }
    [Parameter] public bool Visible { get; set; }
}

public class SparklineTooltipBorder : ChartBorder { }

public class SparklineTooltipTextStyle : ChartFont { }
