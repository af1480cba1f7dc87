namespace DraveRa.Core.Utility;

public static class Metrics
{
    /// <summary>
    /// Units of a score: 1 is a percentage, 2 hours, 3 days; other values have no label.
    /// </summary>
    public static string GetUnitLabel(byte? unit)
        => unit switch { 1 => "%", 2 => " h", 3 => " d", _ => string.Empty };

    /// <summary>
    /// Ranks start at 1, so rank n takes the n-th colour of the palette.
    /// </summary>
    public static string GetRankColor(long? rank, IEnumerable<string> palette)
        => IsRankDefined(rank) ? palette.ElementAtOrDefault((int)rank!.Value - 1) ?? string.Empty : string.Empty;

    public static bool IsRankDefined(long? rank)
        => rank.HasValue && rank.Value > 0;
}
