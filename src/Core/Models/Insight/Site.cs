/*
 * Holds one company site: its owning company, subtier flag, impact rank, category, postal address
 * and an optional emergency Contact. Its validity checks follow Company. IsValid passes Id to
 * Identifiers.IsValid, while IsDefined looks only at RefId. A site with a valid Id can therefore
 * still be undefined, and the reverse can also hold.
 */
using DraveRa.Core.Models;
using DraveRa.Core.Utility;
using System;

#nullable enable

namespace DraveRa.Core.Models.Insight
{
    public class Site : IModelEntity
    {
        public string Id { get; set; } = String.Empty;

        public string CompanyId { get; set; } = String.Empty;

        public string CompanyName { get; set; } = String.Empty;

        public bool IsSubtier { get; set; }

        public bool IsInternal { get; set; }

        public long ImpactRank { get; set; }

        public string RefId { get; set; } = String.Empty;

        public string Category { get; set; } = String.Empty;

        public string Name { get; set; } = String.Empty;

        public string SubtierName { get; set; } = String.Empty;

        public string AddressLine { get; set; } = String.Empty;

        public string City { get; set; } = String.Empty;

        public string StateProvince { get; set; } = String.Empty;

        public string PostalCode { get; set; } = String.Empty;

        public string Country { get; set; } = String.Empty;

        /// <summary>
        /// Null when the site has no emergency contact. Callers must check it before reading the
        /// contact's fields.
        /// </summary>
        public Contact? Emergency { get; set; }

        public bool IsValid
        {
            get
            {
                return Identifiers.IsValid(Id);
            }
        }

        /// <summary>
        /// True once RefId has non-blank text, whether or not Id is valid.
        /// </summary>
        public bool IsDefined
        {
            get
            {
                return !String.IsNullOrWhiteSpace(RefId);
            }
        }
    }
}
