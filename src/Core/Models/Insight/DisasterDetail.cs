/*
 * Extends Disaster with its linked reports and a creation label that depends on age.
 */
using DraveRa.Core.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

#nullable enable

namespace DraveRa.Core.Models.Insight
{ 
    public class DisasterDetail : Disaster
    {
        /// <summary>
        /// Compared against the current clock on every read, so the same object becomes historical
        /// after 30 days.
        /// </summary>
        public bool IsHistorical
        {
            get
            {
                return (DateTimeOffset.UtcNow - CreatedOn).TotalDays > 30;
            }
        }

        /// <summary>
        /// A historical disaster shows day, month and year. A newer one shows only day and month.
        /// </summary>
        public string CreatedOnLabel
        {
            get
            {
                return CreatedOn.ToString(IsHistorical ? "dd MMM yyyy" : "dd MMM", CultureInfo.CurrentCulture);
            }
        }

        public IEnumerable<Report> Reports { get; set; } = Enumerable.Empty<Report>();
    }
}
