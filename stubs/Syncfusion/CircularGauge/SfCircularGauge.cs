// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// SfCircularGauge draws its axes as an SVG half ring: the ranges as coloured arcs and each pointer
// as a needle, under its title; its tags only configure it, as the chart tags do.
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Charts;

namespace Syncfusion.Blazor.CircularGauge;

/// <summary>
/// Syncfusion's gauge ExportType lists image formats and PDF, and exports the gauge as a picture or
/// document. Here Csv and Xlsx are added, and every type gives the same CSV of ranges and pointers.
/// </summary>
public enum ExportType { Csv, Pdf, Xlsx }

/// <summary>
/// Empty here, unlike Syncfusion's Theme enum, which names the built-in themes.
/// </summary>
public enum Theme { }

public class SfCircularGauge : ComponentBase
{
    [Inject] IJSRuntime JS { get; set; } = default!;

    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public string? Height { get; set; }
    [Parameter] public string? Title { get; set; }
    [Parameter] public string? Width { get; set; }

    readonly ChartState state = new();

    /// <summary>Writes the ranges and pointers as a CSV file (whatever the type asked for).</summary>
    public Task ExportAsync(ExportType type, string fileName) =>
        Draw.Download(JS, fileName, state.All<CircularGaugeRange>().Select(r => new object?[] { "Range", r.Start, r.End, r.Color })
            .Concat(state.All<CircularGaugePointer>().Select(p => new object?[] { "Pointer", p.Value, p.Value, null }))
            .Prepend(new object?[] { "Part", "Start", "End", "Color" }));

    protected override void BuildRenderTree(RenderTreeBuilder builder) =>
        Draw.Chart(builder, "e-circulargauge", Width, Height, state, ChildContent, Markup);

    string Markup()
    {
        const double W = 300, H = 170, cx = W / 2, cy = 150, radius = 120;
        var sb = new StringBuilder();
        Draw.Title(sb, Title, Alignment.Center, null, null, null, null);
        sb.Append($"<svg class=\"e-circulargauge-svg\" viewBox=\"0 0 {W} {H}\" style=\"flex:1 1 auto;min-height:0;width:100%\">");
        foreach (var axis in state.All<CircularGaugeAxis>())
        {
            double span = axis.Maximum > axis.Minimum ? axis.Maximum - axis.Minimum : 1;
            string At(double r, double v)
            {
                var a = Math.PI + Math.Clamp((v - axis.Minimum) / span, 0, 1) * Math.PI;
                return $"{Draw.N(cx + r * Math.Cos(a))},{Draw.N(cy + r * Math.Sin(a))}";
            }
            foreach (var range in axis.All<CircularGaugeRange>())
                sb.Append($"<path class=\"e-range\" d=\"M{At(radius, range.Start)} A{radius},{radius} 0 0 1 {At(radius, range.End)}\" fill=\"none\" stroke-width=\"24\" stroke=\"{Draw.Esc(range.Color ?? "#ccc")}\"/>");
            foreach (var pointer in axis.All<CircularGaugePointer>())
                sb.Append($"<line class=\"e-pointer\" x1=\"{cx}\" y1=\"{cy}\" x2=\"{At(radius - 20, pointer.Value).Replace(",", "\" y2=\"")}\" stroke=\"#1f2a33\" stroke-width=\"4\"/><circle cx=\"{cx}\" cy=\"{cy}\" r=\"6\" fill=\"#1f2a33\"/>");
        }
        return sb.Append("</svg>").ToString();
    }
}

public class CircularGaugeAxes : ChartPart { }

public class CircularGaugeAxis : ChartPart
{
    [Parameter] public double Maximum { get; set; } = 100;
    [Parameter] public double Minimum { get; set; }

    internal IEnumerable<T> All<T>() => Flatten(Parts).OfType<T>();
}

public class CircularGaugeRanges : ChartPart { }

public class CircularGaugeRange : ChartPart
{
    [Parameter] public string? Color { get; set; }
    [Parameter] public double End { get; set; }
    [Parameter] public double Start { get; set; }
}

public class CircularGaugePointers : ChartPart { }

public class CircularGaugePointer : ChartPart
{
    [Parameter] public double Value { get; set; }
}
