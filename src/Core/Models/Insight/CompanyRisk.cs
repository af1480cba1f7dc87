/*
 * Holds one risk for a company site, with an optional rank, score and score unit. ScoreLabel joins
 * the score to a unit label that Metrics.GetUnitLabel builds from ScoreUnit.
 */
using DraveRa.Core.Models;
using DraveRa.Core.Utility;
using System;

#nullable enable

namespace DraveRa.Core.Models.Insight
{
    public class CompanyRisk : IModelEntity
    {
        public string Id { get; set; } = String.Empty;

        public string CompanyId { get; set; } = String.Empty;

        public string CompanyName { get; set; } = String.Empty;

        public string SiteId { get; set; } = String.Empty;

        public string SiteName { get; set; } = String.Empty;

        public string RiskId { get; set; } = string.Empty;

        public string Name { get; set; } = String.Empty;

        public long? Rank { get; set; }

        public long? Score { get; set; }

        public byte? ScoreUnit { get; set; }

        /// <summary>
        /// When Score is null the result is empty and the unit is not looked up. A score of 42
        /// gives "42" followed by whatever UnitLabel returns.
        /// </summary>
        public string ScoreLabel
        {
            get
            {
                if (!Score.HasValue)
                {
                    return string.Empty;
                }
                return $@"{Score}{UnitLabel}";
            }
        }

        public string UnitLabel
        {
            get
            {
                return Metrics.GetUnitLabel(ScoreUnit);
            }
        }

        public Report? Report { get; set; }

        /// <summary>
        /// Only checks that Id is non-blank. Identifiers.IsValid is not called here, unlike the
        /// other entity models.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !String.IsNullOrWhiteSpace(Id);
            }
        }

        /// <summary>
        /// A risk counts as defined once it has been ranked, even if it has no score.
        /// </summary>
        public bool IsDefined
        {
            get
            {
                return Rank.HasValue;
            }
        }
    }
}
