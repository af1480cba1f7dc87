/*
 * Holds the data service settings. Endpoint is the only settable value, and AppKey always reads as
 * an empty string.
 */
using DraveRa.Core;
using DraveRa.Core.Models;
using Microsoft.Extensions.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;

namespace DraveRa.Core.Models.Insight
{
    public class DataConfiguration
    {
        public string AppKey
        {
            get
            {
                return string.Empty;
            }
        }

        public string Endpoint { get; set; } = string.Empty;
    }
}
