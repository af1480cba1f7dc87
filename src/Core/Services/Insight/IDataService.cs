/*
 * Declares the asynchronous data contract for user profiles and licences, user and site filters,
 * usage logs, companies, contacts, sites, documents, reports and file rendering, risks and
 * measures, incidents, forecasts, stories, and map queries that take a boundary string. Every
 * operation returns a Task. Most reads yield IEnumerable sequences of DataTransfers types, while
 * the ById lookups return a single object. An AutoMapper IMapper is exposed alongside the
 * operations so callers can convert these transfer objects.
 */
using AutoMapper;

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

using DraveRa.Core.Models.Insight;


using DataTransfers = DraveRa.Core.DataTransfers;
using Microsoft.AspNetCore.WebUtilities;

namespace DraveRa.Core.Services.Insight
{
    public interface IDataService
    {
        /// <summary>
        /// Get-only, so implementations supply the AutoMapper instance and callers cannot replace
        /// it.
        /// </summary>
        IMapper Mapper { get; }

        Task<IEnumerable<DataTransfers.UserProfile>> GetUserProfile();
        Task<IEnumerable<DataTransfers.UserLicense>> GetUserLicense();
        Task UpdateUserLicense(DataTransfers.UserLicense userLicense);

        Task<IEnumerable<DataTransfers.UserFilter>> InitUserFilters(string contactId);
        /// <summary>
        /// skip, take and mode are nullable with null defaults, so a call such as
        /// GetUserFilterByGroup(contactId, group, filter) passes no paging or mode at all.
        /// </summary>
        Task<IEnumerable<DataTransfers.UserFilter>> GetUserFilterByGroup(string contactId, FilterGroup group, string filter, int? skip = null, int? take = null, bool? mode = null);
        Task InsertUserFilter(DataTransfers.UserFilter userFilter);
        Task UpdateUserFilter(DataTransfers.UserFilter userFilter);
        Task<IEnumerable<DataTransfers.SiteFilter>> GetSiteFilters(bool? mode = null);
        Task<IEnumerable<DataTransfers.SiteFilter>> GetSiteFilterByCategory(string category);

        Task InsertDashboardLog(string dashboardId, string parameters);
        Task InsertReportLog(string parameters);
        Task InsertUpgradeLog();
        Task InsertResourceLog(string resourceId);

        Task<DataTransfers.Company> GetCompanyById(string id);
        Task<IEnumerable<DataTransfers.Company>> GetCompany(string filter);

        Task<IEnumerable<DataTransfers.Contact>> GetContact(bool isInternal, string filter, int? skip = null, int? take = null);
        Task InsertContact(DataTransfers.Contact contact);
        Task UpdateContact(DataTransfers.Contact contact);
        Task DeleteContact(string id);

        Task<DataTransfers.Site> GetSiteById(string id);
        Task<IEnumerable<DataTransfers.SiteDetail>> GetSiteDetail(string siteId);

        Task<IEnumerable<DataTransfers.Document>> GetDocument(string documentId);
        Task<DataTransfers.Report> GetReportById(string id);

        /// <summary>
        /// onlyDetailed defaults to false and companyId to null, so a category alone is enough to
        /// call this.
        /// </summary>
        Task<IEnumerable<DataTransfers.Report>> GetReport(string category, bool onlyDetailed = false, string companyId = null);
        Task<DataTransfers.RenderContent> RenderFile(DataTransfers.RenderContext contextData);

        Task<IEnumerable<DataTransfers.Risk>> GetRisks();
        Task<IEnumerable<DataTransfers.Risk>> GetRisk(string riskId);
        Task<IEnumerable<DataTransfers.RiskCompany>> GetRiskCompany(string filter, int? skip = null, int? take = null);
        Task<IEnumerable<DataTransfers.CompanyRisk>> GetCompanyRiskByRisk(string riskId);
        /// <summary>
        /// groupId is nullable but has no default value, so callers must still pass it, as in
        /// GetMeasureGroup(null).
        /// </summary>
        Task<IEnumerable<DataTransfers.MeasureGroup>> GetMeasureGroup(int? groupId);
        /// <summary>
        /// Only measureId is required; when the rest are omitted, riskId and companyId are null,
        /// grouping and counting are on, and stacking and labelling are off.
        /// </summary>
        Task<IEnumerable<DataTransfers.MeasureValue>> GetMeasureValue(string measureId, string riskId = null, string companyId = null, bool isGrouped = true, bool isStacked = false, bool isLabeled = false, bool isCounted = true);

        Task<IEnumerable<DataTransfers.Incident>> GetIncidentCurrent();
        Task<DataTransfers.Incident> GetIncidentById(string id);

        Task<IEnumerable<DataTransfers.Forecast>> GetForecastCurrent();
        Task<DataTransfers.Forecast> GetForecastById(string id);

        /// <summary>
        /// The date range and paging are optional; omitting them passes null for all four.
        /// </summary>
        Task<IEnumerable<DataTransfers.Story>> GetStoryByGroup(StoryGroup group, string filter, DateTime? startDate = null, DateTime? endDate = null, int? skip = null, int? take = null);
        Task<IEnumerable<DataTransfers.Story>> GetStoryByEntity(string entityId);
        Task<DataTransfers.Story> GetStoryById(string id);
        Task InsertStoryFeedback(string eventId, bool isRelevant);


        Task<IEnumerable<DataTransfers.GeoEntity>> GetGeoEntity(string boundary, bool onlyConflicts, bool onlyShippings, bool onlyLocals);
        Task<IEnumerable<DataTransfers.GeoIncident>> GetGeoIncident(string boundary, bool onlyWithSites, bool onlyNoSites);
        /// <summary>
        /// Overloaded by parameter list: this form takes a boundary and site flags, while the
        /// one-argument form below takes an eventId.
        /// </summary>
        Task<IEnumerable<DataTransfers.ForecastIncident>> GetForecastIncident(string boundary, bool onlyWithSites, bool onlyNoSites);
        Task<IEnumerable<DataTransfers.ForecastIncident>> GetForecastIncident(string eventId);
        Task<IEnumerable<DataTransfers.GeoIncident>> GetHistoryIncident(string boundary);
        Task<IEnumerable<DataTransfers.GeoGroup>> GetGeoArea(string boundary, int groupId, int measureId);
        Task<IEnumerable<DataTransfers.GeoSummary>> GetAreaSummaryById(string areaId, int measureId);
        Task<IEnumerable<DataTransfers.GeoSite>> GetGeoSite(string boundary, string eventId);

        /// <summary>
        /// Both flags default to true, so GetSiteProximity(boundary) passes true for subcontractor
        /// and subtier.
        /// </summary>
        Task<IEnumerable<DataTransfers.SiteProximity>> GetSiteProximity(string boundary, bool onlySubcontractor = true, bool onlySubtier = true); 
    }
}
