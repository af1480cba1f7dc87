/*
 * Holds one company record: its identifiers and name, its sharing and submission state, and
 * several status strings. Two read-only checks let callers tell records apart: IsValid passes Id
 * to Identifiers.IsValid, and IsDefined looks only at RefId.
 */
using DraveRa.Core.Models;
using DraveRa.Core.Utility;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

#nullable enable

namespace DraveRa.Core.Models.Insight
{
    public class Company : IModelEntity
    {
        public DateTimeOffset CreatedOn { get; set; }

        public bool IsShared { get; set; }

        /// <summary>
        /// Gives the first 30 characters of Name. A 45-character name yields 30 characters, and a
        /// 12-character name comes back whole.
        /// </summary>
        public string NameExcerpt
        {
            get
            {
                return Name.Substring(0, Math.Min(Name.Length, 30));
            }
        }

        public bool IsRiskShared { get; set; }

        public DateTimeOffset? SharedOn { get; set; }

        public bool? IsCompleted { get; set; }

        public DateTimeOffset? SubmittedOn { get; set; }

        public bool IsValid
        {
            get
            {
                return Identifiers.IsValid(Id);
            }
        }

        /// <summary>
        /// True once RefId holds any non-blank text. Id plays no part here, so a record can be
        /// defined without a valid Id.
        /// </summary>
        public bool IsDefined
        {
            get
            {
                return !String.IsNullOrWhiteSpace(RefId);
            }
        }

        public string Id { get; set; } = String.Empty;

        public string RefId { get; set; } = String.Empty;

        public string Name { get; set; } = String.Empty;

        public string SharedBy { get; set; } = String.Empty;

        public string CompletionStatus { get; set; } = String.Empty;

        public string SubmittedBy { get; set; } = String.Empty;

        public string AssessmentStatus { get; set; } = String.Empty;

        public string MitigationStatus { get; set; } = String.Empty;
    }
}
