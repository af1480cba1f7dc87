namespace DraveRa.Core.DataTransfers;

/// <summary>
/// Prepares measure values for stacked charts: every category carries every series of the group,
/// and each series' share of the category total is its Ratio.
/// </summary>
public static class MeasureValueExtensions
{
    /// <summary>
    /// Adds a zero value for each series of the groups that a category lacks, and orders the
    /// values by category, then by the groups' order.
    /// </summary>
    public static IEnumerable<MeasureValue> AlignByGroup(this IEnumerable<MeasureValue> values, List<MeasureGroup> groups)
    {
        if (!groups.Any())
        {
            return values;
        }

        return values.GroupBy(v => v.Group1Value).OrderBy(v => v.Key).SelectMany(category =>
        {
            var first = category.First();

            return groups.Select(g => category.FirstOrDefault(v => v.Group2Value == g.Value) ?? new MeasureValue
            {
                MeasureId = first.MeasureId,
                Title = first.Title,
                Group1Value = first.Group1Value,
                Group1Name = first.Group1Name,
                Group2Id = g.GroupId,
                Group2Value = g.Value,
                Group2Name = g.Name,
                CompanyId = first.CompanyId,
                RiskId = first.RiskId
            }).Concat(category.Where(v => !groups.Any(g => g.Value == v.Group2Value)));
        });
    }

    /// <summary>
    /// Sets each value's Ratio to its Value1 over the total Value1 of its category.
    /// </summary>
    public static IEnumerable<MeasureValue> StackPercent(this List<MeasureValue> values, List<MeasureGroup> groups)
    {
        foreach (var category in values.GroupBy(v => v.Group1Value))
        {
            var total = category.Sum(v => v.Value1);

            foreach (var value in category)
            {
                value.Ratio = total == 0 ? 0 : (decimal)value.Value1 / total;
            }
        }

        return values;
    }
}
