#nullable enable

namespace DraveRa.Core.Models.Insight;

/// <summary>
/// One point of a series: Group1 is the category (x), Group2 the series it belongs to.
/// </summary>
public class MeasureValue
{
    public string Id { get; set; } = String.Empty;

    public int Group1Value { get; set; }

    public string Group1Name { get; set; } = String.Empty;

    public int Group2Value { get; set; }

    public string Group2Name { get; set; } = String.Empty;

    public long Value1 { get; set; }

    public long Value2 { get; set; }

    public long Value3 { get; set; }

    public decimal Ratio { get; set; }

    public string ValueHint { get; set; } = String.Empty;

    public string ValueExcerpt { get; set; } = String.Empty;

    public string CompanyId { get; set; } = String.Empty;

    public Measure Measure { get; set; } = new();

    /// <summary>
    /// A copy of this point, so that one series can change it apart from another.
    /// </summary>
    public MeasureValue Copy() => (MeasureValue)MemberwiseClone();
}

public class MeasureGroup
{
    public int GroupId { get; set; }

    public int Value { get; set; }

    public string Name { get; set; } = String.Empty;
}
