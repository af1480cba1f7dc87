#nullable enable

namespace DraveRa.Core.Models.Insight;

/// <summary>
/// A file the backend renders on request: a report by name and format, with its parameters.
/// </summary>
public class RemoteFile
{
    public string Name { get; set; } = String.Empty;

    public string Format { get; set; } = String.Empty;

    public string FileName { get; set; } = String.Empty;

    public string FileNameSuffix { get; set; } = String.Empty;

    public IEnumerable<RenderNameValue> Parameters { get; set; } = Enumerable.Empty<RenderNameValue>();
}

/// <summary>
/// A stored file, named by its container and name.
/// </summary>
public class Blob : RemoteFile
{
    public string Container { get; set; } = String.Empty;
}

public class Document
{
    public string Id { get; set; } = String.Empty;

    public string Name { get; set; } = String.Empty;

    public string Format { get; set; } = String.Empty;
}

public class RenderNameValue
{
    public string Name { get; set; } = String.Empty;

    public string Value { get; set; } = String.Empty;
}

/// <summary>
/// Names of the parameters that reports take.
/// </summary>
public sealed class RenderParameter : BaseValueOnly
{
    private RenderParameter(string value) : base(value) { }

    public static readonly RenderParameter SupplierId = new("SUPPLIER_ID");
    public static readonly RenderParameter SiteId = new("SITE_ID");
    public static readonly RenderParameter TierId = new("TIER_ID");
    public static readonly RenderParameter EventId = new("EVENT_ID");
    public static readonly RenderParameter AreaId = new("AREA_ID");

    public string Name => Value;
}
