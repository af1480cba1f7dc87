/*
 * Builds queries against backend tables and hands them to the table helpers inherited from
 * BaseBackendService: each public method picks a table name and composes an OData-style filter
 * string, adding optional " and ..." clauses only for arguments that are set. Free-text search
 * goes through GetFilterExpression, which appends a substringof clause or nothing. Two lookups,
 * risks and measure groups, are kept in instance fields and reused by GetRisks, GetMeasureGroups
 * and GetMeasureValue. RenderFile is the one method that posts to an API endpoint instead of a
 * table and turns the response into file bytes.
 */
using AutoMapper;
using DraveRa.Core.DataTransfers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace DraveRa.Core.Services.Insight
{
    /// <summary>
    /// The risk and measure-group caches live in instance fields, so calls made on one instance
    /// share them.
    /// </summary>
    public class DataService : BaseBackendService, IDataService
    {
        public IMapper Mapper { get; private set; }

        /// <summary>
        /// Starts empty so the first GetRisks call queries the backend; because an empty cache also
        /// triggers a query, a backend with no risk rows is queried again on every call.
        /// </summary>
        private IEnumerable<Risk> riskSummary = Enumerable.Empty<Risk>();
        /// <summary>
        /// Filled by GetMeasureGroups with all groups unfiltered; filtering happens afterwards in
        /// GetMeasureValue.
        /// </summary>
        private IEnumerable<MeasureGroup> measureGroup = Enumerable.Empty<MeasureGroup>();

        //
        // Constructor
        //
        public DataService(HttpClient client, IMapper mapper) : base(client)
        {
            Mapper = mapper;
        }

        /***************** USER DATA *****************/

        public Task<IEnumerable<UserProfile>> GetUserProfile()
            => GetTableData<UserProfile>("UserProfile", "DeviceId eq 'unknown'");

        public Task<IEnumerable<UserLicense>> GetUserLicense()
            => GetTableData<UserLicense>("UserLicense");

        /// <summary>
        /// The row key is the literal "unknown" rather than a property of userLicense, so every
        /// call targets that same key.
        /// </summary>
        public Task UpdateUserLicense(UserLicense userLicense)
            => SetTableData<UserLicense>("UserLicense", "unknown", userLicense);

        /// <summary>
        /// A null, empty or whitespace contactId yields an empty filter, so all UserFilter rows are
        /// requested.
        /// </summary>
        public Task<IEnumerable<UserFilter>> InitUserFilters(string contactId)
            => GetTableData<UserFilter>("UserFilter",
                !string.IsNullOrWhiteSpace(contactId) ?
                $"ContactId eq '{contactId}'" : string.Empty);

        /// <summary>
        /// The enum is sent as its integer value. With contactId "c1", a group value of 3, mode
        /// true and filter "ab", the filter becomes "ContactId eq 'c1' and Group eq 3 and
        /// SelectedMode eq true and substringof('ab', Name)".
        /// </summary>
        public Task<IEnumerable<UserFilter>> GetUserFilterByGroup(string contactId, FilterGroup group,
            string filter, int? skip = default, int? take = default, bool? mode = default)
            => GetTableData<UserFilter>("UserFilter",
                $"ContactId eq '{contactId}' and Group eq {(int)group}" +
                    (mode.HasValue ? $" and SelectedMode eq {mode.Value.ToString().ToLower()}" : string.Empty) + GetFilterExpression(filter),
                skip, take);

        public Task InsertUserFilter(UserFilter userFilter)
           => AddTableData<UserFilter>("UserFilter", userFilter);

        /// <summary>
        /// The row key comes from userFilter.Id, so the object must already carry the id of an
        /// existing row.
        /// </summary>
        public Task UpdateUserFilter(UserFilter userFilter)
            => SetTableData<UserFilter>("UserFilter", userFilter.Id, userFilter);

        /// <summary>
        /// bool.ToString returns "True" or "False", and the result is lowercased to form the filter
        /// literal; when mode is null, no filter is sent.
        /// </summary>
        public Task<IEnumerable<SiteFilter>> GetSiteFilters(bool? mode = default)
            => GetTableData<SiteFilter>("SiteFilter", mode.HasValue ?
                $"SelectedMode eq {mode.Value.ToString().ToLower()}" : string.Empty);

        public Task<IEnumerable<SiteFilter>> GetSiteFilterByCategory(string category)
            => GetTableData<SiteFilter>("SiteFilter", $"Category eq '{category}'");

        /// <summary>
        /// Entry is upper-cased, so InsertReportLog stores "REPORT" and InsertUpgradeLog stores
        /// "UPGRADE"; all three share TypeId 1 and IsMobile false.
        /// </summary>
        public Task InsertDashboardLog(string dashboardId, string parameters)
            => AddTableData<UserLog>("UserLog", new UserLog { TypeId = 1,
                Entry = dashboardId.ToUpper(), Parameters = parameters, IsMobile = false });

        public Task InsertReportLog(string parameters)
            => InsertDashboardLog("report", parameters);

        public Task InsertUpgradeLog()
            => InsertDashboardLog("upgrade", string.Empty);

        /// <summary>
        /// Uses TypeId 2, keeps resourceId as given without upper-casing, and leaves Parameters
        /// unset.
        /// </summary>
        public Task InsertResourceLog(string resourceId)
            => AddTableData<UserLog>("UserLog", new UserLog { TypeId = 2,
                Entry = resourceId, IsMobile = false });

        /***************** MASTER DATA *****************/

        public Task<Company> GetCompanyById(string id)
            => GetTableRow<Company>("Company", id);

        /// <summary>
        /// isSingle is true because the search is the whole filter, so no leading " and " is added;
        /// a blank filter requests every company.
        /// </summary>
        public Task<IEnumerable<Company>> GetCompany(string filter)
            => GetTableData<Company>("Company", GetFilterExpression(filter, true));

        /// <summary>
        /// GetFilterExpression doubles single quotes inside the search text, so filter "O'Brien"
        /// with isInternal true gives "IsInternal eq true and substringof('O''Brien', FullName)".
        /// </summary>
        public Task<IEnumerable<Contact>> GetContact(bool isInternal, string filter, int? skip = default, int? take = default)
            => GetTableData<Contact>("Contact", $"IsInternal eq {isInternal.ToString().ToLower()}" +
                GetFilterExpression(filter, name: "FullName"), skip, take);

        public Task InsertContact(Contact contact)
            => AddTableData<Contact>("Contact", contact);

        public Task UpdateContact(Contact contact)
            => SetTableData<Contact>("Contact", contact.Id, contact);

        public Task DeleteContact(string id)
            => RemoveTableData<Contact>("Contact", id);

        public Task<Site> GetSiteById(string id)
            => GetTableRow<Site>("Site", id);

        public Task<IEnumerable<SiteDetail>> GetSiteDetail(string siteId)
            => GetTableData<SiteDetail>("SiteDetail", $"Id eq '{siteId}'");

        public Task<IEnumerable<Document>> GetDocument(string documentId)
            => GetTableData<Document>("Document",
                !string.IsNullOrWhiteSpace(documentId) ? $"Id eq '{documentId}'" : string.Empty);

        public Task<Report> GetReportById(string id)
            => GetTableRow<Report>("Report", id);

        /// <summary>
        /// With category "X", the defaults and no companyId, the filter is "Category eq 'X' and
        /// IsDetailed eq false"; IsDetailed is always sent, so detailed and non-detailed reports
        /// are never returned together.
        /// </summary>
        public Task<IEnumerable<Report>> GetReport(string category, bool onlyDetailed = false, string companyId = null)
            => GetTableData<Report>("Report", $"Category eq '{category}' and IsDetailed eq {onlyDetailed.ToString().ToLower()}" +
                    (!string.IsNullOrWhiteSpace(companyId) ? $" and EntityRef eq '{companyId}'" : string.Empty));

        public async Task<RenderContent> RenderFile(RenderContext contextData)
        {
            var content = await PlaceApiRequest("rendering", contextData);

            // A null response yields a RenderContent whose members keep their defaults; otherwise
            // the file name is the local path of the Content-Location header, and the media type
            // comes from Content-Type.
            return (content != null) ?
                new RenderContent
                {
                    FileName = content.Headers?.ContentLocation?.LocalPath,
                    MediaType = content.Headers?.ContentType?.MediaType,
                    Content = content.ReadAsByteArrayAsync().Result
                } :
                new RenderContent();
        }

        /// <summary>
        /// Returns the cached list when it is non-empty; otherwise it loads every risk through
        /// GetRisk with a null id, which sends an empty filter.
        /// </summary>
        public async Task<IEnumerable<Risk>> GetRisks()
        {
            if (riskSummary == null || !riskSummary.Any())
                riskSummary = (await GetRisk(default)).ToList();

            return riskSummary;
        }

        public Task<IEnumerable<Risk>> GetRisk(string riskId)
            => GetTableData<Risk>("Risk",
                !string.IsNullOrWhiteSpace(riskId) ? $"Id eq '{riskId}'" : string.Empty);

        public Task<IEnumerable<RiskCompany>> GetRiskCompany(string filter, int? skip = default, int? take = default)
            => GetTableData<RiskCompany>("RiskCompany", GetFilterExpression(filter, true), skip, take);

        /// <summary>
        /// A blank riskId is replaced by "-1", giving "RiskId eq '-1'", so the filter is never
        /// empty.
        /// </summary>
        public Task<IEnumerable<CompanyRisk>> GetCompanyRiskByRisk(string riskId)
            => GetTableData<CompanyRisk>("CompanyRisk",
                $"RiskId eq '{(!string.IsNullOrWhiteSpace(riskId) ? riskId : (-1).ToString())}'");

        /// <summary>
        /// groupId is written unquoted as a number, for example "GroupId eq 4"; without it all
        /// groups are requested.
        /// </summary>
        public Task<IEnumerable<MeasureGroup>> GetMeasureGroup(int? groupId = default)
            => GetTableData<MeasureGroup>("MeasureGroup",
                groupId.HasValue ? $"GroupId eq {groupId}" : string.Empty);

        /// <summary>
        /// measureId is inserted unquoted, unlike the riskId and companyId strings. The three
        /// boolean flags are always sent, and the two ids only when they are not blank.
        /// </summary>
        public async Task<IEnumerable<MeasureValue>> GetMeasureValue(string measureId, string riskId = null,
            string companyId = null, bool isGrouped = true, bool isStacked = false,
            bool isLabeled = false, bool isCounted = true)
        {
            var values = await GetTableData<MeasureValue>("MeasureValue",
                $"MeasureId eq {measureId} and IsGrouped eq {isGrouped.ToString().ToLower()} " +
                $"and IsLabeled eq {isLabeled.ToString().ToLower()} and IsCounted eq {isCounted.ToString().ToLower()}" +
                    (!string.IsNullOrWhiteSpace(riskId) ? $" and RiskId eq '{riskId}'" : string.Empty) +
                    (!string.IsNullOrWhiteSpace(companyId) ? $" and CompanyId eq '{companyId}'" : string.Empty));

            // Stacking is applied only when isStacked is set and at least one row came back;
            // otherwise the rows are returned as fetched.
            if (values.Any() && isStacked)
            {
                // Groups are selected by the Group2Id of the first row alone, taken from the
                // cached full group list.
                var groups = (await GetMeasureGroups())
                    .Where(v => v.GroupId == values.FirstOrDefault()?.Group2Id).ToList();

                // AlignByGroup and StackPercent receive the same filtered group list.
                return values.AlignByGroup(groups).ToList().StackPercent(groups);
            }

            return values;
        }

        public Task<IEnumerable<Incident>> GetIncidentCurrent()
            => GetTableData<Incident>("Incident");

        public Task<Incident> GetIncidentById(string id)
            => GetTableRow<Incident>("Incident", id);

        public Task<IEnumerable<Forecast>> GetForecastCurrent()
            => GetTableData<Forecast>("Forecast");

        public Task<Forecast> GetForecastById(string id)
            => GetTableRow<Forecast>("Forecast", id);

        /// <summary>
        /// Dates are sent as quoted eight-digit year-month-day strings; the backend takes them as
        /// a window on the story's date. The title search is added last, with " and ".
        /// </summary>
        public Task<IEnumerable<Story>> GetStoryByGroup(StoryGroup group, string filter, DateTime? startDate = default,
            DateTime? endDate = default, int? skip = default, int? take = default)
            => GetTableData<Story>("Story", $"Group eq {(int)group}" +
                    (startDate.HasValue ? $" and StartDate eq '{startDate.Value:yyyyMMdd}'" : string.Empty) +
                    (endDate.HasValue ? $" and EndDate eq '{endDate.Value:yyyyMMdd}'" : string.Empty) + GetFilterExpression(filter, name: "Title"),
                skip, take);

        public Task<IEnumerable<Story>> GetStoryByEntity(string entityId)
            => GetTableData<Story>("Story", $"EntityId eq '{entityId}'");

        public Task<Story> GetStoryById(string id)
            => GetTableRow<Story>("Story", id);

        public Task InsertStoryFeedback(string eventId, bool isRelevant)
            => AddTableData<StoryFeedback>("StoryFeedback",
                new StoryFeedback { EventId = eventId, IsRelevant = isRelevant });

        /// <summary>
        /// Every flag is always sent; with boundary "B" and all flags false, the filter ends with
        /// "OnlyConflicts eq false and OnlyShippings eq false and OnlyLocals eq false".
        /// </summary>
        public Task<IEnumerable<GeoEntity>> GetGeoEntity(string boundary, bool onlyConflicts,
            bool onlyShippings, bool onlyLocals)
            => GetTableData<GeoEntity>("GeoEntity",
                $"Boundary eq '{boundary}' " +
                    $"and OnlyConflicts eq {onlyConflicts.ToString().ToLower()} " +
                    $"and OnlyShippings eq {onlyShippings.ToString().ToLower()} " +
                    $"and OnlyLocals eq {onlyLocals.ToString().ToLower()}");

        public Task<IEnumerable<GeoIncident>> GetGeoIncident(string boundary, bool onlyWithSites, bool onlyNoSites)
            => GetTableData<GeoIncident>("GeoIncident",
                $"Boundary eq '{boundary}' " +
                    $"and OnlyWithSites eq {onlyWithSites.ToString().ToLower()} " +
                    $"and OnlyNoSites eq {onlyNoSites.ToString().ToLower()}");

        /// <summary>
        /// Uses the same clause layout as GetGeoIncident, but against the ForecastIncident table.
        /// </summary>
        public Task<IEnumerable<ForecastIncident>> GetForecastIncident(string boundary, bool onlyWithSites,
            bool onlyNoSites)
            => GetTableData<ForecastIncident>("ForecastIncident",
                $"Boundary eq '{boundary}' " +
                    $"and OnlyWithSites eq {onlyWithSites.ToString().ToLower()} " +
                    $"and OnlyNoSites eq {onlyNoSites.ToString().ToLower()}");

        /// <summary>
        /// This overload selects forecast incidents by event instead of by boundary.
        /// </summary>
        public Task<IEnumerable<ForecastIncident>> GetForecastIncident(string eventId)
            => GetTableData<ForecastIncident>("ForecastIncident", $"EventId eq '{eventId}'");

        /// <summary>
        /// Reads the HistoryIncident table but returns rows typed as GeoIncident.
        /// </summary>
        public Task<IEnumerable<GeoIncident>> GetHistoryIncident(string boundary)
            => GetTableData<GeoIncident>("HistoryIncident", $"Boundary eq '{boundary}'");

        /// <summary>
        /// groupId and measureId are numbers and go unquoted, while boundary is quoted.
        /// </summary>
        public Task<IEnumerable<GeoGroup>> GetGeoArea(string boundary, int groupId, int measureId)
            => GetTableData<GeoGroup>("GeoArea",
                $"Boundary eq '{boundary}' and GroupId eq {groupId} and MeasureId eq {measureId}");

        public Task<IEnumerable<GeoSummary>> GetAreaSummaryById(string areaId, int measureId)
            => GetTableData<GeoSummary>("GeoSummary", $"AreaId eq '{areaId}' and MeasureId eq {measureId}");

        /// <summary>
        /// A blank eventId leaves only the boundary clause.
        /// </summary>
        public Task<IEnumerable<GeoSite>> GetGeoSite(string boundary, string eventId)
            => GetTableData<GeoSite>("GeoSite", $"Boundary eq '{boundary}'" +
                (!string.IsNullOrWhiteSpace(eventId) ? $" and EventId eq '{eventId}'" : string.Empty));

        /// <summary>
        /// The OnlySubcontractor clause is added only when onlySubtier is false; with the default
        /// onlySubtier true, onlySubcontractor has no effect and the filter is just "Boundary eq
        /// '...'".
        /// </summary>
        public Task<IEnumerable<SiteProximity>> GetSiteProximity(string boundary,
            bool onlySubcontractor = true, bool onlySubtier = true)
            => GetTableData<SiteProximity>("SiteProximity", $"Boundary eq '{boundary}'" +
                (!onlySubtier ? $" and OnlySubcontractor eq {onlySubcontractor.ToString().ToLower()}" : string.Empty));

        /***************************** PRIVATE METHODS ***************************/

        private static string GetFilterExpression(string value, bool isSingle = false, string name = "Name")
            => !string.IsNullOrWhiteSpace(value) ?
                $"{(isSingle ? string.Empty : " and ")}substringof('{value.Replace("'", "''")}', {name})" : string.Empty;

        private async Task<IEnumerable<MeasureGroup>> GetMeasureGroups()
        {
            if (measureGroup == null || !measureGroup.Any())
            {
                // ToList stores a materialized list, so later enumerations of the cache reuse it
                // instead of running the query again.
                measureGroup = (await GetMeasureGroup()).ToList();
            }

            return measureGroup;
        }
    }
}
