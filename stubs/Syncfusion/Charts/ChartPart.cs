// Plain stand-in for the Syncfusion Blazor components, written from the app's calls.
// What the chart stand-ins share: configuration tags, the drawing surface and small helpers.
using System.Collections;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Syncfusion.Blazor.Charts;

/// <summary>The tags registered in one chart, and the surface that draws them.</summary>
internal sealed class ChartState
{
    public readonly List<ChartPart> Parts = new();
    public ChartCanvas? Canvas { get; set; }
    public void Redraw() => Canvas?.Redraw();
    public IEnumerable<T> All<T>() => ChartPart.Flatten(Parts).OfType<T>();
    public T? First<T>() => All<T>().FirstOrDefault();
}

/// <summary>
/// A configuration tag of a chart. It draws nothing itself: it registers with the tag around it
/// (or with the chart) and has the chart redrawn whenever its parameters are set.
/// </summary>
public abstract class ChartPart : ComponentBase, IDisposable
{
    [CascadingParameter] internal ChartState? State { get; set; }
    [CascadingParameter] internal ChartPart? Parent { get; set; }

    [Parameter] public RenderFragment? ChildContent { get; set; }

    internal readonly List<ChartPart> Parts = new();
    List<ChartPart>? Owner => Parent?.Parts ?? State?.Parts;

    internal T? Get<T>() => Parts.OfType<T>().FirstOrDefault();
    internal static IEnumerable<ChartPart> Flatten(IEnumerable<ChartPart> parts) => parts.SelectMany(p => Flatten(p.Parts).Prepend(p));

    protected override void OnInitialized() => Owner?.Add(this);
    protected override void OnParametersSet() => State?.Redraw();
    protected override void BuildRenderTree(RenderTreeBuilder builder) => Draw.Cascade<ChartPart>(builder, 0, this, ChildContent);

    public void Dispose()
    {
        Owner?.Remove(this);
        State?.Redraw();
    }
}

/// <summary>A font tag: its colour, family and size.</summary>
public abstract class ChartFont : ChartPart
{
    [Parameter] public string? Color { get; set; }
    [Parameter] public string? FontFamily { get; set; }
    [Parameter] public string? Size { get; set; }
}

public abstract class ChartWeightedFont : ChartFont
{
    [Parameter] public string? FontWeight { get; set; }
}

public abstract class ChartTitleFont : ChartWeightedFont
{
    [Parameter] public Alignment TextAlignment { get; set; }
}

public abstract class ChartBorder : ChartPart
{
    [Parameter] public string? Color { get; set; }
    [Parameter] public double Width { get; set; }
}

public abstract class ChartLegend : ChartPart
{
    [Parameter] public Alignment Alignment { get; set; }
    [Parameter] public double Padding { get; set; }
    [Parameter] public LegendPosition Position { get; set; }
    /// <summary>
    /// ToggleVisibility, Padding and Position are only stored. The charts draw the legend as plain
    /// text under the title, so clicking an item hides no series. In Syncfusion, ToggleVisibility
    /// lets a legend click hide or show its series, and Position moves the legend.
    /// </summary>
    [Parameter] public bool ToggleVisibility { get; set; }
    [Parameter] public bool Visible { get; set; }
}

/// <summary>
/// The charts read only Enable and Format from these settings and show the filled text as a native
/// SVG title on hover. Duration, Opacity, Fill, Header and EnableMarker therefore change nothing,
/// and neither do the tooltip border tags. Syncfusion instead draws its own styled tooltip box with
/// a header.
/// </summary>
public abstract class ChartTooltip : ChartPart
{
    [Parameter] public double Duration { get; set; }
    [Parameter] public bool Enable { get; set; }
    [Parameter] public bool EnableMarker { get; set; }
    [Parameter] public string? Fill { get; set; }
    [Parameter] public string? Format { get; set; }
    [Parameter] public string? Header { get; set; }
    [Parameter] public double Opacity { get; set; }
}

/// <summary>The drawing of a chart: a component of its own, so a redraw does not render the tags again.</summary>
internal sealed class ChartCanvas : ComponentBase
{
    [Parameter] public Func<string>? Markup { get; set; }
    /// <summary>Draws instead of Markup, where parts of the drawing take clicks.</summary>
    [Parameter] public Action<RenderTreeBuilder>? Render { get; set; }
    internal void Redraw() => _ = InvokeAsync(StateHasChanged);
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Render is not null) Render(builder);
        else builder.AddMarkupContent(0, Markup?.Invoke());
    }
}

internal static class Draw
{
    internal static readonly string[] Palette = { "#3366cc", "#dc3912", "#ff9900", "#109618", "#990099", "#0099c6" };

    /// <summary>One point: the X text, the Y value and the data row it was read from.</summary>
    internal readonly record struct Dot(string X, double Y, object Item);

    internal static List<Dot> Points(IEnumerable? source, string? xName, string? yName) =>
        source?.Cast<object?>().OfType<object>()
            .Select(item => new Dot(Text(Prop(item, xName)), Number(Prop(item, yName)), item))
            .Where(p => !double.IsNaN(p.Y)).ToList() ?? new();

    internal static object? Prop(object? item, string? name) =>
        item is null || string.IsNullOrEmpty(name) ? null : item.GetType().GetProperty(name)?.GetValue(item);

    static double Number(object? value)
    {
        try { return value is null ? double.NaN : Convert.ToDouble(value, CultureInfo.InvariantCulture); }
        catch (FormatException) { return double.NaN; }
    }

    internal static string Text(object? value) => Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
    internal static string Esc(object? value) => WebUtility.HtmlEncode(Text(value));
    internal static string N(double value) => value.ToString("0.##", CultureInfo.InvariantCulture);
    internal static string Label(double y, string? format) => y.ToString(string.IsNullOrEmpty(format) ? "0.##" : format, CultureInfo.CurrentCulture);
    internal static double Percent(string? value, double fallback) =>
        double.TryParse(value?.TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v / 100 : fallback;

    /// <summary>Fills "${point.x}", "${point.y}", "${point.tooltip}" and "${Field}" (a field of the point's row).</summary>
    internal static string Fill(string? format, Dot p, string? tooltip, string? labelFormat = null) =>
        Regex.Replace(string.IsNullOrEmpty(format) ? "${point.x}: ${point.y}" : format, @"\$\{(point\.)?(\w+)\}", m =>
            !m.Groups[1].Success ? Text(Prop(p.Item, m.Groups[2].Value)) : m.Groups[2].Value switch
            {
                "x" => p.X,
                "y" => Label(p.Y, labelFormat),
                "tooltip" => tooltip ?? string.Empty,
                _ => m.Value
            });

    /// <summary>A CSS font style; colorProperty is "color" for HTML and "fill" for SVG text.</summary>
    internal static string Font(string colorProperty, string? color, string? size, string? family, string? weight = null) =>
        string.Concat(
            string.IsNullOrEmpty(color) ? "" : $"{colorProperty}:{color};",
            string.IsNullOrEmpty(size) ? "" : $"font-size:{size};",
            string.IsNullOrEmpty(family) ? "" : $"font-family:{family};",
            string.IsNullOrEmpty(weight) ? "" : $"font-weight:{weight};");

    internal static bool Hidden(string? color) => string.Equals(color, "transparent", StringComparison.OrdinalIgnoreCase);

    internal static void Title(StringBuilder sb, string? title, Alignment alignment, string? color, string? size, string? family, string? weight)
    {
        if (!string.IsNullOrEmpty(title))
            sb.Append($"<div class=\"e-chart-title\" style=\"text-align:{(alignment == Alignment.Center ? "center" : "left")};{Esc(Font("color", color, size, family, weight))}\">{Esc(title)}</div>");
    }

    internal static void Legend(StringBuilder sb, IEnumerable<(string Name, string Color, string Shape)> items, string? color, string? size, string? family)
    {
        sb.Append($"<div class=\"e-chart-legend\" style=\"text-align:center;{Esc(Font("color", color, size, family))}\">");
        foreach (var (name, fill, shape) in items.Where(i => !string.IsNullOrEmpty(i.Name)))
            sb.Append($"<span class=\"e-legend-item\" style=\"margin:0 .5em;white-space:nowrap\"><span style=\"color:{Esc(fill)}\">{shape}</span> {Esc(name)}</span>");
        sb.Append("</div>");
    }

    internal static string Tip(string? text) => string.IsNullOrEmpty(text) ? "" : $"<title>{Esc(text)}</title>";

    internal static void Cascade<T>(RenderTreeBuilder builder, int sequence, T value, RenderFragment? content)
    {
        builder.OpenComponent<CascadingValue<T>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Value", value);
        builder.AddComponentParameter(sequence + 2, "IsFixed", true);
        builder.AddComponentParameter(sequence + 3, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>The chart's configuration tags, then its drawing.</summary>
    internal static void Chart(RenderTreeBuilder builder, string cssClass, string? width, string? height, ChartState state, RenderFragment? content, Func<string>? markup, Action<RenderTreeBuilder>? render = null)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", cssClass);
        builder.AddAttribute(2, "style", $"width:{width ?? "100%"};height:{height ?? "100%"};display:flex;flex-direction:column;overflow:hidden");
        Cascade(builder, 3, state, content);
        builder.OpenComponent<ChartCanvas>(7);
        builder.AddComponentParameter(8, "Markup", markup);
        builder.AddComponentParameter(10, "Render", render);
        builder.AddComponentReferenceCapture(9, canvas => state.Canvas = (ChartCanvas)canvas);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>Hands the rows to the browser as a CSV file, through the app's own download script.</summary>
    internal static async Task Download(IJSRuntime js, string? fileName, IEnumerable<IEnumerable<object?>> rows)
    {
        static string Cell(object? value)
        {
            var text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            return text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        var csv = string.Join("\r\n", rows.Select(row => string.Join(",", row.Select(Cell))));
        await js.InvokeVoidAsync("WasmUiHelper.downloadFile", (string.IsNullOrWhiteSpace(fileName) ? "chart" : fileName) + ".csv", "text/csv", Encoding.UTF8.GetBytes(csv));
    }
}
