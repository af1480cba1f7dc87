/*
 * One domain entry whose Id and IsTrusted flag Contact's email domain check passes to
 * Strings.IsDomainInAddress.
 */
using DraveRa.Core.Models;
using DraveRa.Core.Utility;
using System;
using System.ComponentModel.DataAnnotations;

#nullable enable

namespace DraveRa.Core.Models.Insight
{
    public class Domain
    {
        public string Id { get; set; } = String.Empty;

        public bool IsTrusted { get; set; }
    }
}
