/*
 * Plain data holders for risks and their rating scales, per-company risk results, and measure
 * values with the groups that split them into series. MeasureValueExtensions works on MeasureValue
 * and MeasureGroup: it fills in missing series and sets Ratio.
 */
namespace DraveRa.Core.DataTransfers;

// Rows of the data API's risk and measure tables.

public class Risk
{
    public string Id { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public IEnumerable<RiskRating> Ratings { get; set; }
}

public class RiskRating
{
    public long Rank { get; set; }
    public string Name { get; set; }
}

/// <summary>
/// A company with one severity per risk code.
/// </summary>
public class RiskCompany
{
    public string Id { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// One nullable int per risk, so a missing risk stays null rather than 0.
    /// </summary>
    public int? BCP { get; set; }
    public int? Financial { get; set; }
    public int? GeoPolitical { get; set; }
    public int? NaturalDisaster { get; set; }
    public int? Outage { get; set; }
}

public class CompanyRisk
{
    public string Id { get; set; }
    public string CompanyId { get; set; }
    public string CompanyName { get; set; }
    public string SiteId { get; set; }
    public string SiteName { get; set; }
    public string RiskId { get; set; }
    public string Name { get; set; }
    public long? Rank { get; set; }
    public long? Score { get; set; }
    public byte? ScoreUnit { get; set; }
    /// <summary>
    /// A whole Report object nested in the row.
    /// </summary>
    public Report Report { get; set; }
}

/// <summary>
/// A secondary group (series) of a measure: GroupId names the set, Value the series in it.
/// </summary>
public class MeasureGroup
{
    /// <summary>
    /// AlignByGroup matches a group to values by Value against Group2Value and copies GroupId into
    /// Group2Id of each zero value it adds.
    /// </summary>
    public int GroupId { get; set; }
    public int Value { get; set; }
    public string Name { get; set; }
}

public class MeasureValue
{
    public string Id { get; set; }
    public int MeasureId { get; set; }
    public string Title { get; set; }
    public int Group1Value { get; set; }
    public string Group1Name { get; set; }
    public int? Group2Id { get; set; }
    public int Group2Value { get; set; }
    public string Group2Name { get; set; }
    public long Value1 { get; set; }
    public long Value2 { get; set; }
    public long Value3 { get; set; }
    /// <summary>
    /// Set by StackPercent as Value1 over its category's Value1 total, e.g. 3 of a total 12 gives
    /// 0.25; a zero total gives 0.
    /// </summary>
    public decimal Ratio { get; set; }
    public string ValueHint { get; set; }
    public string ValueExcerpt { get; set; }
    public string CompanyId { get; set; }
    public string RiskId { get; set; }
}
