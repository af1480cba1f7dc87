/*
 * Holds the support address setting as a string, empty by default.
 */
using DraveRa.Core;
using DraveRa.Core.Models;
using Microsoft.Extensions.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;

#nullable enable

namespace DraveRa.Core.Models.Insight
{
    public class HostConfiguration
    {
        public string SupportAddress { get; set; } = string.Empty;
    }
}
