/*
 * Extends Site with its tier, attribute list, linked reports, and ranks, scores and labels for
 * rating, recovery, exposure, events and outage. Every member is a stored value set from outside,
 * and none is computed from another. The label strings are stored next to their ranks rather than
 * derived from them, so the two can differ if only one is set.
 */
using DraveRa.Core;
using DraveRa.Core.Models.Insight;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable enable
namespace DraveRa.Core.Models.Insight
{
    public class SiteDetail : Site
    {
        public bool IsRiskShared { get; set; }

        public string TierId { get; set; } = String.Empty;

        public string ImpactLabel { get; set; } = String.Empty;

        /// <summary>
        /// Hides the Attributes list of no base class shown here. Each item is keyed to its site by
        /// SiteId.
        /// </summary>
        public IEnumerable<SiteAttribute> Attributes { get; set; } = Enumerable.Empty<SiteAttribute>();

        public long RatingRank { get; set; }

        public decimal RatingScore { get; set; }

        public string RatingLabel { get; set; } = String.Empty;

        public long RecoveryRank { get; set; }

        public decimal RecoveryTime { get; set; }

        public long ExposureRank { get; set; }

        public decimal EventsRank { get; set; }

        public long EventsCount { get; set; }

        public string ExposureLabel { get; set; } = String.Empty;

        public long OutageRank { get; set; }

        public decimal OutageScore { get; set; }

        public string OutageLabel { get; set; } = String.Empty;

        public IEnumerable<Report> Reports { get; set; } = Enumerable.Empty<Report>();
    }
}
