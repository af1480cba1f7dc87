/*
 * Describes shared page view state: a back route, page header, search placeholder, a view toggle
 * with its primary-view flag and an EventCallback<bool> for view changes, plus reports and
 * recommendations. A PropertyChanged event lets observers subscribe to changes, and GetDashboard
 * builds a Dashboard synchronously from an id, a detail flag and a user profile.
 */
using System.Collections.Generic;
using System.ComponentModel;

using AutoMapper;

using DraveRa.Core.Models.Insight;

using DataTransfers = DraveRa.Core.DataTransfers;
using Models = DraveRa.Core.Models;
using Microsoft.AspNetCore.Components;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.WebUtilities;

namespace DraveRa.Core.Services.Insight
{
    public interface IViewService
    {
        bool IsNoFeature { get; set; }

        string BackRoute { get; set; }
        string PageHeader { get; set; }
        string SearchPlaceholder { get; set; }

        bool IsViewToggle { get; set; }
        bool IsPrimaryView { get; set; }
        EventCallback<bool> ViewChanged { get; set; }

        IEnumerable<Report> Reports { get; set; }
        IEnumerable<ListItem> Recommendations { get; set; } 
                
        public event PropertyChangedEventHandler PropertyChanged;

        Dashboard GetDashboard(string id, bool isDetailed, UserProfile profile);
    }
}
