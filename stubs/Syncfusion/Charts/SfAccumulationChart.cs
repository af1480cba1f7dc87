// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// SfAccumulationChart draws its series as an SVG pie or donut with a title, a plain-text
// legend, outside or inside data labels, native tooltips and clickable slices.
using System.Collections;
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Syncfusion.Blazor.Charts;

/// <summary>
/// Outside is the only member, so Position always defaults to Outside here and labels are always
/// placed outside the slices. Syncfusion's default is Inside.
/// </summary>
public enum AccumulationLabelPosition { Outside }

public class SfAccumulationChart : ComponentBase
{
    [Inject] IJSRuntime JS { get; set; } = default!;

    [Parameter] public RenderFragment? ChildContent { get; set; }
    /// <summary>
    /// This is never read: the slices appear at once. Syncfusion animates them in when this is on.
    /// </summary>
    [Parameter] public bool EnableAnimation { get; set; }
    [Parameter] public string? Height { get; set; }
    [Parameter] public string? Title { get; set; }
    [Parameter] public string? Width { get; set; }

    readonly ChartState state = new();

    /// <summary>Writes the drawn points as a CSV file (whatever the type asked for).</summary>
    public Task ExportAsync(ExportType type, string fileName) =>
        Draw.Download(JS, fileName, state.All<AccumulationChartSeries>()
            .SelectMany(s => Draw.Points(s.DataSource, s.XName, s.YName).Select(p => new object?[] { p.X, p.Y }))
            .Prepend(new object?[] { "X", "Y" }));

    protected override void BuildRenderTree(RenderTreeBuilder builder) =>
        Draw.Chart(builder, "e-accumulationchart", Width, Height, state, ChildContent, null, Render);

    /// <summary>The title and legend, then the SVG, whose slices each raise OnPointClick with their row's index.</summary>
    void Render(RenderTreeBuilder builder)
    {
        const double W = 400, H = 300, cx = W / 2, cy = H / 2;
        var sb = new StringBuilder();
        var series = state.First<AccumulationChartSeries>();
        var rows = series?.DataSource?.Cast<object>().ToList() ?? new();
        var events = state.First<AccumulationChartEvents>();
        var points = Draw.Points(series?.DataSource, series?.XName, series?.YName).Where(p => p.Y >= 0).ToList();
        var colors = series?.Palettes is { Length: > 0 } palettes ? palettes : Draw.Palette;
        string Color(int i) => colors[i % colors.Length];

        var ts = state.First<AccumulationChartTitleStyle>();
        Draw.Title(sb, Title, ts?.TextAlignment ?? Alignment.Center, ts?.Color, ts?.Size, ts?.FontFamily, ts?.FontWeight);
        var legend = state.First<AccumulationChartLegendSettings>();
        if (legend?.Visible == true)
        {
            var font = legend.Get<AccumulationChartLegendFont>();
            Draw.Legend(sb, points.Select((p, i) => (p.X, Color(i), "●")), font?.Color, font?.Size, font?.FontFamily);
        }

        var label = series?.Get<AccumulationDataLabelSettings>();
        var labelFont = label?.Get<AccumulationChartDataLabelFont>();
        var tooltip = state.First<AccumulationChartTooltipSettings>();
        double outer = (H / 2 - 10) * Draw.Percent(series?.Radius, 0.8), inner = (H / 2 - 10) * Draw.Percent(series?.InnerRadius, 0);
        double total = points.Sum(p => p.Y), angle = -Math.PI / 2;
        string At(double r, double a) => $"{Draw.N(cx + r * Math.Cos(a))},{Draw.N(cy + r * Math.Sin(a))}";

        builder.AddMarkupContent(0, sb.ToString());
        sb.Clear();
        builder.OpenElement(1, "svg");
        builder.AddAttribute(2, "class", "e-accumulationchart-svg");
        builder.AddAttribute(3, "viewBox", $"0 0 {W} {H}");
        builder.AddAttribute(4, "style", "flex:1 1 auto;min-height:0;width:100%");
        for (int i = 0; total > 0 && i < points.Count; i++)
        {
            var p = points[i];
            double sweep = Math.Min(p.Y / total * 2 * Math.PI, 2 * Math.PI - 1e-4), end = angle + sweep, mid = angle + sweep / 2;
            var large = sweep > Math.PI ? 1 : 0;
            var path = inner > 0
                ? $"M{At(outer, angle)} A{Draw.N(outer)},{Draw.N(outer)} 0 {large} 1 {At(outer, end)} L{At(inner, end)} A{Draw.N(inner)},{Draw.N(inner)} 0 {large} 0 {At(inner, angle)} Z"
                : $"M{Draw.N(cx)},{Draw.N(cy)} L{At(outer, angle)} A{Draw.N(outer)},{Draw.N(outer)} 0 {large} 1 {At(outer, end)} Z";
            var tip = tooltip?.Enable == true ? Draw.Tip(Draw.Fill(tooltip.Format, p, Draw.Text(Draw.Prop(p.Item, series!.TooltipMappingName)))) : "";
            var index = rows.IndexOf(p.Item);
            builder.OpenElement(5, "g");
            if (events is not null)
            {
                builder.AddAttribute(6, "style", "cursor:pointer");
                builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => events.OnPointClick.InvokeAsync(new AccumulationPointEventArgs { PointIndex = index })));
            }
            builder.AddMarkupContent(8, $"<path class=\"e-slice\" d=\"{path}\" fill=\"{Draw.Esc(Color(i))}\" stroke=\"#fff\">{tip}</path>");
            builder.CloseElement();

            if (label?.Visible == true && (p.Y != 0 || label.ShowZero))
            {
                var r = label.Position == AccumulationLabelPosition.Outside ? outer + 12 : (outer + inner) / 2;
                var anchor = Math.Cos(mid) > 0.2 ? "start" : Math.Cos(mid) < -0.2 ? "end" : "middle";
                var text = Draw.Prop(p.Item, label.Name) ?? Draw.Label(p.Y, null);
                sb.Append($"<text class=\"e-data-label\" x=\"{Draw.N(cx + r * Math.Cos(mid))}\" y=\"{Draw.N(cy + r * Math.Sin(mid) + 4)}\" text-anchor=\"{anchor}\" font-size=\"11\" style=\"{Draw.Esc(Draw.Font("fill", labelFont?.Color, labelFont?.Size, labelFont?.FontFamily))}\">{Draw.Esc(text)}</text>");
            }
            angle = end;
        }
        builder.AddMarkupContent(9, sb.ToString());
        builder.CloseElement();
    }
}

/// <summary>The chart's events: a click on a slice.</summary>
public class AccumulationChartEvents : ChartPart
{
    [Parameter] public EventCallback<AccumulationPointEventArgs> OnPointClick { get; set; }
}

public class AccumulationPointEventArgs
{
    /// <summary>The index of the slice's row in the series' DataSource.</summary>
    public int PointIndex { get; set; }
}

public class AccumulationChartSeriesCollection : ChartPart { }

public class AccumulationChartSeries : ChartPart
{
    [Parameter] public IEnumerable? DataSource { get; set; }
    [Parameter] public string? InnerRadius { get; set; }
    [Parameter] public string? Name { get; set; }
    [Parameter] public string[]? Palettes { get; set; }
    [Parameter] public string? Radius { get; set; }
    [Parameter] public string? TooltipMappingName { get; set; }
    [Parameter] public string? XName { get; set; }
    [Parameter] public string? YName { get; set; }
}

public class AccumulationDataLabelSettings : ChartPart
{
    /// <summary>The field of the row whose value is the label; the Y value when the row has none.</summary>
    [Parameter] public string? Name { get; set; }
    [Parameter] public AccumulationLabelPosition Position { get; set; }
    [Parameter] public bool ShowZero { get; set; }
    [Parameter] public bool Visible { get; set; }
}

public class AccumulationChartConnector : ChartPart
{
    /// <summary>
    /// The width is ignored and no connector lines are drawn from outside labels to their slices,
    /// as Syncfusion does.
    /// </summary>
    [Parameter] public double Width { get; set; }
}

public class AccumulationChartDataLabelFont : ChartFont
{
    /// <summary>
    /// This is ignored, so long labels are not trimmed.
    /// </summary>
    [Parameter] public TextOverflow TextOverflow { get; set; }
}

public class AccumulationChartTitleStyle : ChartTitleFont { }

public class AccumulationChartLegendSettings : ChartLegend { }

public class AccumulationChartLegendFont : ChartFont { }

public class AccumulationChartTooltipSettings : ChartTooltip { }

public class AccumulationChartTooltipBorder : ChartBorder { }

public class AccumulationChartTooltipTextStyle : ChartFont { }
