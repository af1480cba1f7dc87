#nullable enable

namespace DraveRa.Core.Models.Insight;

/// <summary>
/// One panel of a dashboard: what it reads (measures), how it is shown and what it last loaded.
/// </summary>
public class Metric
{
    public string Id { get; set; } = String.Empty;

    public string Title { get; set; } = String.Empty;

    public string Description { get; set; } = String.Empty;

    public string NoteRegular { get; set; } = String.Empty;

    public string NoteRegularFormat { get; set; } = String.Empty;

    public string NoteHighlight { get; set; } = String.Empty;

    public string NoteHighlightFormat { get; set; } = String.Empty;

    public IEnumerable<string> Palette { get; set; } = Enumerable.Empty<string>();

    /// <summary>
    /// Ids of the reports that belong to this metric.
    /// </summary>
    public IEnumerable<string> Reports { get; set; } = Enumerable.Empty<string>();

    public IEnumerable<Measure> Measures { get; set; } = Enumerable.Empty<Measure>();

    public string SelectedCategory { get; set; } = MeasureCategory.None.Code;

    public string RiskId { get; set; } = String.Empty;

    public bool IsStacked { get; set; }

    public bool IsLabeled { get; set; }

    public bool IsCounted { get; set; } = true;

    public bool IsCategoryReversed { get; set; }

    public bool IsPrimaryView { get; set; } = true;

    public string Group1Drilldown { get; set; } = String.Empty;

    public string Group2Drilldown { get; set; } = String.Empty;

    public string FileFormat { get; set; } = "png";

    public string FileName { get; set; } = String.Empty;

    public List<MeasureValue> Values { get; set; } = new();

    public List<MeasureValue> Values1 { get; set; } = new();

    public List<MeasureValue> Values2 { get; set; } = new();

    public List<MeasureValue> Values3 { get; set; } = new();

    public int TotalRatings { get; set; }

    public RiskRating Rating1 { get; set; } = new();

    public RiskRating Rating2 { get; set; } = new();

    public RiskRating Rating3 { get; set; } = new();

    public RiskRating Rating4 { get; set; } = new();

    public RiskRating Rating5 { get; set; } = new();

    /// <summary>
    /// One row per risk (Group2) of Values, built by SetTrends.
    /// </summary>
    public IEnumerable<Trend> Trends { get; set; } = Enumerable.Empty<Trend>();

    /// <summary>
    /// The categories of the measures, once each, for the category drop-down.
    /// </summary>
    public IEnumerable<ListItem> GetCategories()
    {
        var categories = Measures.Select(v => v.Category).Where(v => !String.IsNullOrEmpty(v.Code))
            .DistinctBy(v => v.Code).Select(v => new ListItem { Key = v.Code, Value = v.Label });

        return IsCategoryReversed ? categories.Reverse().ToArray() : categories.ToArray();
    }

    /// <summary>
    /// The export name: the title, the category label and the suffix (e.g. a company name).
    /// </summary>
    public void SetFileName(MeasureCategory category, string? suffix)
    {
        FileName = String.Join(" ", new[] { Title, category.Label, suffix }.Where(v => !String.IsNullOrWhiteSpace(v)));
    }

    /// <summary>
    /// Each risk's rating (Value1) in its latest period (Group1) and in the period before.
    /// </summary>
    public void SetTrends()
    {
        Trends = Values.GroupBy(v => v.Group2Name).Select(g =>
        {
            var ratings = g.OrderBy(v => v.Group1Value).ToList();
            return new Trend
            {
                Name = g.Key,
                Period = ratings[^1].Group1Name,
                Current = ratings[^1].Value1,
                Previous = ratings.Count > 1 ? ratings[^2].Value1 : null
            };
        }).ToArray();
    }
}

/// <summary>
/// A risk's latest rating and the one before it.
/// </summary>
public class Trend
{
    public string Name { get; set; } = String.Empty;

    public string Period { get; set; } = String.Empty;

    public long Current { get; set; }

    public long? Previous { get; set; }

    public string Change => Previous == null ? "New" : Current > Previous ? "Higher" : Current < Previous ? "Lower" : "Same";
}
