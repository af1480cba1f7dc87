namespace DraveRa.Core;

/// <summary>
/// A search text and the date window it applies to.
/// </summary>
public sealed class SearchCriteria
{
    /// <remarks>No caller gives the third part; it is taken and not kept.</remarks>
    public SearchCriteria(string text, DateInterval interval, object? scope = null)
    {
        Text = text;
        Interval = interval;
    }

    public string Text { get; }

    public DateInterval Interval { get; }
}
