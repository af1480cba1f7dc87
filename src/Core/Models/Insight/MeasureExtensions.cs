/*
 * Looks up one measure of a metric for its selected category.
 */
using System.Collections.Generic;
using System.Linq;

#nullable enable

namespace DraveRa.Core.Models.Insight
{
    public static class MeasureExtensions
    {
        /// <summary>
        /// Keeps the metric's measures whose category code equals SelectedCategory and whose Order
        /// matches. It intersects them with the given sequence and returns the first match, or null
        /// if there is none.
        /// </summary>
        public static Measure? GetMeasure(this IEnumerable<Measure> measures, Metric metric, int order = 1)
        {
            return measures
                .Intersect(metric.Measures
                .Where(v => v.Category.Code == metric.SelectedCategory && v.Order == order))
                .FirstOrDefault();
        }
    }
}
