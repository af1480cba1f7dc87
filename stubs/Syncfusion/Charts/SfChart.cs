// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// SfChart draws its series as simple SVG: columns and lines over category labels, with a title,
// a plain-text legend, data labels and native tooltips; its tags only configure it.
using System.Collections;
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Syncfusion.Blazor.Charts;

public enum ExportType { Csv, Pdf, Xlsx }
public enum Alignment { Near, Center }
public enum LegendPosition { Top }
public enum ValueType { Category, Double }
public enum ChartSeriesType { Line, Column }
public enum LegendShape { Circle, Rectangle, InvertedTriangle }
public enum ChartShape { Circle }
public enum LabelPosition { Auto, Outer }
public enum TextOverflow { Trim }

public class SfChart : ComponentBase
{
    [Inject] IJSRuntime JS { get; set; } = default!;

    [Parameter] public RenderFragment? ChildContent { get; set; }
    /// <summary>
    /// This is never read: columns and lines appear at once. Syncfusion animates the series in when
    /// this is on.
    /// </summary>
    [Parameter] public bool EnableAnimation { get; set; }
    [Parameter] public string? Height { get; set; }
    [Parameter] public string[]? Palettes { get; set; }
    [Parameter] public string? Title { get; set; }
    [Parameter] public string? Width { get; set; }

    readonly ChartState state = new();

    /// <summary>Writes the drawn points as a CSV file (whatever the type asked for).</summary>
    public Task ExportAsync(ExportType type, string fileName) =>
        Draw.Download(JS, fileName, state.All<ChartSeries>()
            .SelectMany(s => Draw.Points(s.DataSource, s.XName, s.YName).Select(p => new object?[] { s.Name, p.X, p.Y }))
            .Prepend(new object?[] { "Series", "X", "Y" }));

    protected override void BuildRenderTree(RenderTreeBuilder builder) =>
        Draw.Chart(builder, "e-chart", Width, Height, state, ChildContent, Markup);

    string Markup()
    {
        const double W = 600, H = 300, top = 16, bottom = 24;
        var sb = new StringBuilder();
        var colors = Palettes is { Length: > 0 } ? Palettes : Draw.Palette;
        var series = state.All<ChartSeries>().ToList();
        var points = series.ToDictionary(s => s, s => Draw.Points(s.DataSource, s.XName, s.YName));

        var ts = state.First<ChartTitleStyle>();
        Draw.Title(sb, Title, ts?.TextAlignment ?? Alignment.Center, ts?.Color, ts?.Size, ts?.FontFamily, ts?.FontWeight);
        var legend = state.First<ChartLegendSettings>();
        if (legend?.Visible == true)
        {
            var font = legend.Get<ChartLegendTextStyle>();
            Draw.Legend(sb, series.Select((s, i) => (s.Name ?? "", colors[i % colors.Length],
                s.LegendShape switch { LegendShape.Rectangle => "■", LegendShape.InvertedTriangle => "▼", _ => "●" })),
                font?.Color, font?.Size, font?.FontFamily);
        }

        // Series on a named axis are scaled on that axis; the others on the primary Y axis ("").
        var primary = state.First<ChartPrimaryYAxis>();
        var axes = state.All<ChartAxis>().ToList();
        ChartAxis? AxisOf(ChartSeries s) => axes.FirstOrDefault(a => s.YAxisName != null && a.Name == s.YAxisName);
        var ranges = series.GroupBy(s => AxisOf(s)?.Name ?? "").ToDictionary(g => g.Key, g =>
        {
            var ys = g.SelectMany(s => points[s]).Select(p => p.Y).Append(0).ToList();
            double min = ys.Min(), max = ys.Max();
            if (max <= min) max = min + 1;
            return (Min: min, Max: max + (max - min) * 0.15);
        });
        bool Shows(ChartPart? axis) => !Draw.Hidden(axis?.Get<ChartAxisLabelStyle>()?.Color);
        bool showsPrimary = primary is null || Shows(primary);
        double left = showsPrimary ? 44 : 8, right = axes.Any(a => a.OpposedPosition && Shows(a)) ? 44 : 8;
        double plotW = W - left - right, plotH = H - top - bottom;
        double Y(string key, double v) => top + plotH * (1 - (v - ranges[key].Min) / (ranges[key].Max - ranges[key].Min));

        var categories = series.SelectMany(s => points[s]).Select(p => p.X).Distinct().ToList();
        double band = plotW / Math.Max(1, categories.Count);
        double X(string category) => left + band * (categories.IndexOf(category) + 0.5);

        sb.Append($"<svg class=\"e-chart-svg\" viewBox=\"0 0 {W} {H}\" style=\"flex:1 1 auto;min-height:0;width:100%\">");
        if (ranges.ContainsKey(""))
        {
            sb.Append($"<line x1=\"{Draw.N(left)}\" x2=\"{Draw.N(W - right)}\" y1=\"{Draw.N(Y("", 0))}\" y2=\"{Draw.N(Y("", 0))}\" stroke=\"#ccc\"/>");
            if (showsPrimary)
            {
                var font = primary?.Get<ChartAxisLabelStyle>();
                foreach (var v in new[] { ranges[""].Min, ranges[""].Max })
                    sb.Append($"<text x=\"{Draw.N(left - 4)}\" y=\"{Draw.N(Y("", v) + 4)}\" text-anchor=\"end\" font-size=\"10\" style=\"{Draw.Esc(Draw.Font("fill", font?.Color, font?.Size, font?.FontFamily, font?.FontWeight))}\">{Draw.Esc(Draw.Label(v, primary?.LabelFormat))}</text>");
            }
        }
        foreach (var axis in axes.Where(a => a.OpposedPosition && a.Name != null && Shows(a) && ranges.ContainsKey(a.Name)))
            foreach (var v in new[] { ranges[axis.Name!].Min, ranges[axis.Name!].Max })
                sb.Append($"<text x=\"{Draw.N(W - right + 4)}\" y=\"{Draw.N(Y(axis.Name!, v) + 4)}\" font-size=\"10\">{Draw.Esc(Draw.Label(v, axis.LabelFormat))}</text>");

        var xFont = state.First<ChartPrimaryXAxis>()?.Get<ChartAxisLabelStyle>();
        if (!Draw.Hidden(xFont?.Color))
            foreach (var category in categories)
                sb.Append($"<text x=\"{Draw.N(X(category))}\" y=\"{H - 6}\" text-anchor=\"middle\" font-size=\"11\" style=\"{Draw.Esc(Draw.Font("fill", xFont?.Color, xFont?.Size, xFont?.FontFamily, xFont?.FontWeight))}\">{Draw.Esc(category)}</text>");

        var tooltip = state.First<ChartTooltipSettings>();
        var columns = series.Where(s => s.Type == ChartSeriesType.Column).ToList();
        for (int i = 0; i < series.Count; i++)
        {
            var s = series[i];
            var color = Draw.Esc(colors[i % colors.Length]);
            var axis = AxisOf(s);
            var key = axis?.Name ?? "";
            var format = axis is null ? primary?.LabelFormat : axis.LabelFormat;
            var marker = s.Get<ChartMarker>();
            var label = marker?.Get<ChartDataLabel>();
            var labelFont = label?.Get<ChartDataLabelFont>();
            string Tip(Draw.Dot p) => tooltip?.Enable == true
                ? Draw.Tip(Draw.Fill(tooltip.Format, p, Draw.Text(Draw.Prop(p.Item, s.TooltipMappingName)), format)) : "";
            void Label(double x, double y, Draw.Dot p)
            {
                if (label?.Visible == true)
                    sb.Append($"<text class=\"e-data-label\" x=\"{Draw.N(x)}\" y=\"{Draw.N(y)}\" text-anchor=\"middle\" font-size=\"10\" style=\"{Draw.Esc(Draw.Font("fill", labelFont?.Color, labelFont?.Size, labelFont?.FontFamily, labelFont?.FontWeight))}\">{Draw.Esc(Draw.Label(p.Y, format))}</text>");
            }

            sb.Append($"<g class=\"e-series\">");
            if (s.Type == ChartSeriesType.Column)
            {
                double w = band * 0.7 / columns.Count, offset = band * 0.15 + w * columns.IndexOf(s);
                foreach (var p in points[s])
                {
                    double x = left + band * categories.IndexOf(p.X) + offset, y0 = Y(key, 0), y1 = Y(key, p.Y);
                    sb.Append($"<rect x=\"{Draw.N(x)}\" y=\"{Draw.N(Math.Min(y0, y1))}\" width=\"{Draw.N(w)}\" height=\"{Draw.N(Math.Abs(y0 - y1))}\" fill=\"{color}\">{Tip(p)}</rect>");
                    Label(x + w / 2, Math.Min(y0, y1) - 4, p);
                }
            }
            else
            {
                sb.Append($"<polyline fill=\"none\" stroke=\"{color}\" stroke-width=\"{Draw.N(s.Width > 0 ? s.Width : 1)}\" points=\"{string.Join(" ", points[s].Select(p => $"{Draw.N(X(p.X))},{Draw.N(Y(key, p.Y))}"))}\"/>");
                foreach (var p in points[s])
                {
                    double x = X(p.X), y = Y(key, p.Y);
                    var r = marker?.Visible == true ? Math.Max(2, Math.Max(marker.Width, marker.Height)) : 6;
                    sb.Append($"<circle cx=\"{Draw.N(x)}\" cy=\"{Draw.N(y)}\" r=\"{Draw.N(r)}\" fill=\"{color}\" fill-opacity=\"{(marker?.Visible == true ? 1 : 0)}\">{Tip(p)}</circle>");
                    Label(x, y - r - 3, p);
                }
            }
            sb.Append("</g>");
        }
        return sb.Append("</svg>").ToString();
    }
}

public class ChartSeriesCollection : ChartPart { }

public class ChartSeries : ChartPart
{
    [Parameter] public IEnumerable? DataSource { get; set; }
    [Parameter] public LegendShape LegendShape { get; set; }
    [Parameter] public string? Name { get; set; }
    [Parameter] public string? TooltipMappingName { get; set; }
    [Parameter] public ChartSeriesType Type { get; set; }
    [Parameter] public double Width { get; set; }
    [Parameter] public string? XName { get; set; }
    [Parameter] public string? YAxisName { get; set; }
    [Parameter] public string? YName { get; set; }
}

public class ChartMarker : ChartPart
{
    [Parameter] public double Height { get; set; }
    [Parameter] public ChartShape Shape { get; set; }
    [Parameter] public bool Visible { get; set; }
    [Parameter] public double Width { get; set; }
}

public class ChartDataLabel : ChartPart
{
    [Parameter] public LabelPosition Position { get; set; }
    [Parameter] public bool Visible { get; set; }
}

public class ChartDataLabelFont : ChartWeightedFont { }

/// <summary>
/// This is ignored, so columns keep square corners. Syncfusion rounds the corners it is given.
/// </summary>
public class ChartCornerRadius : ChartPart
{
    [Parameter] public double TopLeft { get; set; }
    [Parameter] public double TopRight { get; set; }
}

public class ChartArea : ChartPart { }

public class ChartAreaBorder : ChartPart
{
    [Parameter] public double Width { get; set; }
}

public class ChartTitleStyle : ChartTitleFont { }

public class ChartLegendSettings : ChartLegend { }

public class ChartLegendTextStyle : ChartFont { }

/// <summary>
/// Interval and ValueType are never read. X values are always text categories, evenly spaced in
/// first-seen order, and each one is labelled. Even with ValueType.Double this holds, whereas
/// Syncfusion places such values on a numeric scale.
/// </summary>
public class ChartPrimaryXAxis : ChartPart
{
    [Parameter] public double Interval { get; set; }
    [Parameter] public ValueType ValueType { get; set; }
}

/// <summary>
/// ValueType is never read. Only the lowest and highest values of the range get labels here, where
/// Syncfusion labels each interval step.
/// </summary>
public class ChartPrimaryYAxis : ChartPart
{
    [Parameter] public string? LabelFormat { get; set; }
    [Parameter] public ValueType ValueType { get; set; }
}

public class ChartAxes : ChartPart { }

public class ChartAxis : ChartPart
{
    [Parameter] public string? LabelFormat { get; set; }
    [Parameter] public string? Name { get; set; }
    [Parameter] public bool OpposedPosition { get; set; }
}

public class ChartAxisLabelStyle : ChartWeightedFont { }

/// <summary>
/// The widths of the axis line, major grid lines, tick lines and chart-area border are ignored.
/// None of these lines are drawn, apart from a fixed grey line at zero. Syncfusion draws them at
/// the widths given.
/// </summary>
public class ChartAxisLineStyle : ChartPart
{
    [Parameter] public double Width { get; set; }
}

public class ChartAxisMajorGridLines : ChartPart
{
    [Parameter] public double Width { get; set; }
}

public class ChartAxisMajorTickLines : ChartPart
{
    [Parameter] public double Width { get; set; }
}

public class ChartTooltipSettings : ChartTooltip { }

public class ChartTooltipBorder : ChartBorder { }

public class ChartTooltipTextStyle : ChartFont { }
