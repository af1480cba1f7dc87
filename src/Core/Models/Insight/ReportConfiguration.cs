/*
 * Holds the report service URL and the report name, both empty by default.
 */
using DraveRa.Core;
using DraveRa.Core.Models;
using Microsoft.Extensions.Configuration;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;

#nullable enable
namespace DraveRa.Core.Models.Insight
{
    public class ReportConfiguration
    {
        public string ServiceUrl { get; set; } = String.Empty;

        public string ReportName { get; set; } = String.Empty; 
    }
}
