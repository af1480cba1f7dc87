/*
 * Holds one typed value for a site, linked by SiteId. SiteDetail.Attributes carries a list of
 * these.
 */
using DraveRa.Core.Models;
using DraveRa.Core.Utility;
using System;

#nullable enable

namespace DraveRa.Core.Models.Insight
{
    public class SiteAttribute
    {
        public string Id { get; set; } = String.Empty;

        public string SiteId { get; set; } = String.Empty;

        public string Type { get; set; } = String.Empty;

        public string Value { get; set; } = String.Empty;
    }
}
