#nullable enable

namespace DraveRa.Core.Models.Insight;

/// <summary>
/// A risk category; Code names the RiskCompany property that holds each company's severity.
/// </summary>
public class Risk
{
    public string Id { get; set; } = String.Empty;

    public string Code { get; set; } = String.Empty;

    public string Name { get; set; } = String.Empty;

    public string Description { get; set; } = String.Empty;

    public IEnumerable<RiskRating> Ratings { get; set; } = Enumerable.Empty<RiskRating>();
}

public class RiskRating
{
    public long Rank { get; set; }

    public string Name { get; set; } = String.Empty;

    public string Color { get; set; } = String.Empty;
}

/// <summary>
/// Risk types with the code the measures use and the number the risks are stored under.
/// </summary>
public sealed class RiskType
{
    private RiskType(string code, int value)
    {
        Code = code;
        Value = value;
    }

    public static readonly RiskType BCP = new("BCP", 1);
    public static readonly RiskType Financial = new("Financial", 2);

    public string Code { get; }

    public int Value { get; }
}
