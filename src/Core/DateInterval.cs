namespace DraveRa.Core;

/// <summary>
/// A window of days that ends today, for searches by date.
/// </summary>
public sealed class DateInterval
{
    private DateInterval(int months)
    {
        EndDate = DateTime.Today;
        StartDate = EndDate.AddMonths(-months);
    }

    public static DateInterval LastTwoMonths => new(2);

    public static DateInterval LastQuarter => new(3);

    public DateTime StartDate { get; }

    public DateTime EndDate { get; }
}
