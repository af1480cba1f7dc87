/*
 * Holds the license and API keys for the Google Maps, Google reCAPTCHA and Syncfusion components.
 * All are empty by default.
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
    public class LicenseConfiguration
    {
        public string GoogleMapKey { get; set; } = String.Empty;

        public string GoogleRecaptchaKey { get; set; } = String.Empty;

        public string SyncfusionComponentsKey { get; set; } = String.Empty;
    }
}
