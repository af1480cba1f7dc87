#nullable enable

namespace DraveRa.Core.Models.Insight;

/// <summary>
/// One series a metric reads. Measures compare by reference: several share an Id and differ by
/// their filters and category.
/// </summary>
public class Measure
{
    public string Id { get; set; } = String.Empty;

    public string Title { get; set; } = String.Empty;

    public bool IsDefined => !String.IsNullOrWhiteSpace(Title);

    public int? Group1Filter { get; set; }

    public int? Group2Filter { get; set; }

    public MeasureCategory Category { get; set; } = MeasureCategory.None;

    public int Order { get; set; } = 1;

    public bool IsGrouped { get; set; } = true;
}

/// <summary>
/// The category a measure belongs to; a metric shows the measures of its selected category.
/// </summary>
public class MeasureCategory
{
    protected MeasureCategory(string code, string label)
    {
        Code = code;
        Label = label;
    }

    public static readonly MeasureCategory None = new(String.Empty, String.Empty);

    public string Code { get; }

    public string Label { get; }
}

public sealed class MeasurePeriod : MeasureCategory
{
    private MeasurePeriod(string code, string label) : base(code, label) { }

    public static readonly MeasurePeriod Weekly = new("weekly", "Weekly");
    public static readonly MeasurePeriod Monthly = new("monthly", "Monthly");
    public static readonly MeasurePeriod Yearly = new("yearly", "Yearly");
}

/// <summary>
/// Parts of the survey; Value is the group number the measure values carry.
/// </summary>
public sealed class SurveyGroup : MeasureCategory
{
    private SurveyGroup(string code, string label, int value) : base(code, label)
    {
        Value = value;
    }

    public static readonly SurveyGroup Contacts = new("contacts", "Contacts", 1);
    public static readonly SurveyGroup Sites = new("sites", "Sites", 2);
    public static readonly SurveyGroup Questions = new("questions", "Questions", 3);
    public static readonly SurveyGroup Assessment = new("assessment", "Assessment", 4);

    public int Value { get; }
}
