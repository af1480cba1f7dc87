/*
 * Keeps the current page's view state and builds fixed dashboard definitions on request. Each
 * property setter stores its value and then raises PropertyChanged with that property's own name,
 * so a bound component can re-render after any assignment. GetDashboard matches an id without
 * regard to case and, where the id has both, picks a detail or a summary layout. It returns a new
 * Dashboard whose metrics, measures, recommendations and report categories are all written out
 * inline. Text that uses the customer's own terms goes through a local helper that fills
 * placeholders from the supplied UserProfile, and GetDashboard shares no state with the view-state
 * properties.
 */
using System;
using Microsoft.AspNetCore.Components;
using System.ComponentModel;
using DraveRa.Core.Models.Insight;
using static DraveRa.Insight.Wasm.Resources;
using System.Collections.Generic;
using System.Linq;

namespace DraveRa.Core.Services.Insight
{
    /// <summary>
    /// Setters here never compare the new value with the old one, so assigning the same value twice
    /// raises two PropertyChanged events, and listeners should expect repeats.
    /// </summary>
    public class ViewService : IViewService, INotifyPropertyChanged
    {
        /// <summary>
        /// Like the other bool fields except isPrimaryView, this starts false until a setter runs.
        /// </summary>
        private bool isNoFeature;
        /// <summary>
        /// Starts true, so a new instance reports the primary view before anything assigns
        /// IsPrimaryView.
        /// </summary>
        private bool isPrimaryView = true;
        /// <summary>
        /// These three text fields start as null, not as empty strings, and stay null until their
        /// setters are called.
        /// </summary>
        private string backRoute;
        private string pageHeader;
        private string searchPlaceholder;
        private bool isViewToggle;
        /// <summary>
        /// Starts as an empty sequence rather than null, so enumerating Reports on a fresh instance
        /// yields nothing instead of throwing; the setter can still store null.
        /// </summary>
        private IEnumerable<Report> reports = Enumerable.Empty<Report>();
        /// <summary>
        /// Same empty starting value as reports, for the same reason.
        /// </summary>
        private IEnumerable<ListItem> recommendations = Enumerable.Empty<ListItem>();

        public bool IsNoFeature
        {
            get => isNoFeature;
            set
            {
                isNoFeature = value;
                // The caller's member name is filled in automatically, so this raises the event
                // with "IsNoFeature" and needs no string literal; the other setters work the same
                // way.
                OnPropertyChanged();
            }
        }

        public string BackRoute
        {
            get => backRoute;
            set
            {
                backRoute = value;
                OnPropertyChanged();
            }
        }

        public string PageHeader
        {
            get => pageHeader;
            set
            {
                pageHeader = value;
                OnPropertyChanged();
            }
        }

        public string SearchPlaceholder
        {
            get => searchPlaceholder;
            set
            {
                searchPlaceholder = value;
                OnPropertyChanged();
            }
        }

        public bool IsViewToggle
        {
            get => isViewToggle;
            set
            {
                isViewToggle = value;
                OnPropertyChanged();
            }
        }

        public bool IsPrimaryView
        {
            get => isPrimaryView;
            set
            {
                isPrimaryView = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A plain auto-property: assigning it raises no PropertyChanged, and until it is set it
        /// holds the default EventCallback, which has no delegate.
        /// </summary>
        public EventCallback<bool> ViewChanged { get; set; }

        public IEnumerable<Report> Reports {
            get => reports;
            set
            {
                // Only the reference is stored, so if a lazy LINQ query is assigned, each later
                // enumeration of Reports runs that query again.
                reports = value;
                OnPropertyChanged();
            }
        }

        public IEnumerable<ListItem> Recommendations {
            get => recommendations;
            set
            {
                recommendations = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// When no handler is attached, OnPropertyChanged does nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Protected, so a derived class can raise notifications for its own members; a caller can
        /// also pass any name, or null, explicitly.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The null-conditional call reads the handler once, so an event with no subscribers is
            // skipped without a NullReferenceException.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each call builds new Dashboard, Metric, Measure and FilterItem objects, so changing a
        /// result does not affect later calls. The profile is read only through SubstituteEntity. A
        /// null profile therefore works for SETTINGS, MANAGE/ACCOUNTS, ANALYSIS, RESPOND detail and
        /// unmatched ids, but throws a NullReferenceException at the first substitution in the
        /// other branches. Ids are tested one after another and the first match returns.
        /// </summary>
        public Dashboard GetDashboard(string id, bool isDetail, UserProfile profile)
        {
            // Calling Equals on the literal instead of on id means a null id does not throw; it
            // fails every test and falls through to the empty Dashboard at the end. Because case
            // is ignored, "prevent" and "Prevent" both reach this branch.
            if ("PREVENT".Equals(id, StringComparison.InvariantCultureIgnoreCase))
            {
                // isDetail is read only in the PREVENT and RESPOND branches; every other id
                // returns the same layout whatever its value.
                if (isDetail)
                {
                    // The detail layout gives header, title and axis text sizes as CSS pixel
                    // strings and lists six metrics. It also has six recommendations keyed "1" to
                    // "6" with a Category each; keys 1 and 2 carry the same text, and so do keys 5
                    // and 6. SearchPlaceholder is not set here, so it keeps Dashboard's default.
                    return new Dashboard
                    {
                        Id = "prevent",
                        HeaderSize = "17px",
                        TitleSize = "15px",
                        AxisSize = "13px",
                        Metrics = new[]
                        {
                            new Metric
                            {
                                // Pairs monthly and yearly measures for disasters (Group2Filter 1)
                                // and for impacts (Order 2), and SelectedCategory holds the yearly
                                // code that two of them carry. For example, the note format with
                                // arguments 12 and 1234 under an en-US culture gives "12 Disasters
                                // with Sites in Area, 1,234 Sites Impacted or Unsure". In the next
                                // metric, "{1:0%}" turns 0.85 into "85%". The RESPOND summary
                                // repeats both metrics but uses CompanyImpactResponses and selects
                                // the monthly code.
                                Id = "impacted",
                                Title = SubstituteEntity("{%PRIMARY_ENTITY%} Sites Impacted"),
                                Description = "Displays the number of disasters surveyed for impact and sites impacted or unsure",
                                NoteRegularFormat = "{0:N0} Disasters with Sites in Area, {1:N0} Sites Impacted or Unsure",
                                Palette = new[] { Palette.Secondary.Value, Palette.High.Value },
                                Reports = new[] { Report.CompanyImpactResponseDetail },
                                SelectedCategory = MeasurePeriod.Yearly.Code,
                                Measures = new[]
                                {
                                    new Measure { Id = Measures.CompanyDisasters.ToString("D"), Group2Filter = 1, Category = MeasurePeriod.Monthly },
                                    new Measure { Id = Measures.CompanyDisastersYearly.ToString("D"), Group2Filter = 1, Category = MeasurePeriod.Yearly },
                                    new Measure { Id = Measures.CompanyImpacts.ToString("D"), Category = MeasurePeriod.Monthly, Order = 2 },
                                    new Measure { Id = Measures.CompanyImpactsYearly.ToString("D"), Category = MeasurePeriod.Yearly, Order = 2 }
                                }
                            },
                            new Metric
                            {
                                Id = "responded",
                                Title = "Impact Survey Response",
                                Description = "Displays the trend in hours to respond to impact surveys and percentage responded",
                                NoteRegularFormat = "{0:N0} Avg Hours to Respond, {1:0%} Responded",
                                Palette = new[] { Palette.Secondary.Value, Palette.Primary.Value },
                                Reports = new[] { Report.CompanyImpactResponseDetail },
                                SelectedCategory = MeasurePeriod.Yearly.Code,
                                Measures = new[]
                                {
                                    new Measure { Id = Measures.CompanyResponseWeekly.ToString("D"), IsGrouped = false, Category = MeasurePeriod.Weekly },
                                    new Measure { Id = Measures.CompanyResponse.ToString("D"), IsGrouped = false, Category = MeasurePeriod.Monthly },
                                    new Measure { Id = Measures.CompanyResponseYearly.ToString("D"), IsGrouped = false, Category = MeasurePeriod.Yearly },
                                    new Measure { Id = Measures.CompanyRespondedWeekly.ToString("D"), Category = MeasurePeriod.Weekly, Order = 2 },
                                    new Measure { Id = Measures.CompanyResponded.ToString("D"), Category = MeasurePeriod.Monthly, Order = 2 },
                                    new Measure { Id = Measures.CompanyRespondedYearly.ToString("D"), Category = MeasurePeriod.Yearly, Order = 2 }
                                }
                            },
                            new Metric
                            {
                                Id = "rating",
                                Title = "BCP Assessment Rating",
                                Description = SubstituteEntity("Shows the {%PRIMARY_ENTITY_LOWER%} risk assessment's completion status and risk rating"),
                                NoteHighlightFormat = "The Risk Assessment is",
                                Palette = Palette.Rating(Palette.Primary),
                                Reports = new[] { Report.CompanyRiskAssessment },
                                Measures = new[]
                                {
                                    new Measure { Id = Measures.CompanyRating.ToString("D"), IsGrouped = false }
                                }
                            },
                            new Metric
                            {
                                Id = "mitigation",
                                Title = "Prevention Actions Open",
                                Description = SubstituteEntity("Highlights {%PRIMARY_ENTITY_LOWER%} progress in reducing disruption risks by showing the trend in remaining risk prevention actions"),
                                NoteRegularFormat = "{0:N0} action{1} needed to achieve {2} rating",
                                Palette = new[] { Palette.Primary.Value },
                                RiskId = RiskType.BCP.Code,
                                Reports = new[] { Report.CompanyRiskAssessment },
                                SelectedCategory = MeasurePeriod.Yearly.Code,
                                Measures = new[]
                                {
                                    new Measure { Id = Measures.CompanyMitigation.ToString("D"), IsGrouped = false, Category = MeasurePeriod.Monthly },
                                    new Measure { Id = Measures.CompanyMitigationYearly.ToString("D"), IsGrouped = false, Category = MeasurePeriod.Yearly }
                                }
                            },
                            new Metric
                            {
                                Id = "outage",
                                Title = "Outage Probability vs Peers",
                                Description = SubstituteEntity("Compares the annual probability of disruption for the {%PRIMARY_ENTITY_LOWER%} to similar {%PRIMARY_ENTITIES_LOWER%}"),
                                Palette = new[] { Palette.Primary.Value, Palette.Primary.Value, Palette.Low.Value },
                                IsLabeled = true,
                                Measures = new[]
                                {
                                    new Measure { Id = Measures.Outage.ToString("D") }
                                }
                            },
                            new Metric
                            {
                                Id = "risks",
                                Title = "Multi-Risk Assessment Trend",
                                Description = SubstituteEntity("Shows the trend in risk ratings for each risk category. Source: {%PRIMARY_ENTITY%}, except for Financial, Geo-Political, Natural Disaster & Outage Prediction."),
                                FileFormat = "pdf",
                                Measures = new[]
                                {
                                    new Measure { Id = Measures.CompanyRatingTrend.ToString("D"), IsGrouped = false }
                                }
                            }
                        },
                        Recommendations = new[] {
                            new FilterItem { Key = "1", Category = "Incomplete", Value = SubstituteEntity("Let the {%PRIMARY_ENTITY_LOWER%} know that it is important to your organization that they complete their risk assessment.") },
                            new FilterItem { Key = "2", Category = "Not Submitted", Value = SubstituteEntity("Let the {%PRIMARY_ENTITY_LOWER%} know that it is important to your organization that they complete their risk assessment.") },
                            new FilterItem { Key = "3", Category = "Complete and up-to-date", Value = SubstituteEntity("Thank the {%PRIMARY_ENTITY_LOWER%} for completing the risk assessment and for keeping it up to date.") },
                            new FilterItem { Key = "4", Category = "Complete but out of date", Value = SubstituteEntity("Ask {%PRIMARY_ENTITY_LOWER%} to bring assessment up-to-date.") },
                            new FilterItem { Key = "5", Category = "Not Started", Value = SubstituteEntity("Ask {%PRIMARY_ENTITY_LOWER%} to enter dates in the NORRELIX Survey website for completing risk prevention actions. Let them know that they can make use of free training, templates, and support from NORRELIX.") },
                            new FilterItem { Key = "6", Category = "In Process", Value = SubstituteEntity("Ask {%PRIMARY_ENTITY_LOWER%} to enter dates in the NORRELIX Survey website for completing risk prevention actions. Let them know that they can make use of free training, templates, and support from NORRELIX.") }
                        },
                        ReportCategory = SubstituteEntity("{%PRIMARY_ENTITIES%},Crises,Financial")
                    };
                }

                // Summary view, sharing Id "prevent" with the detail view, so Id alone does not
                // show which one was built. ReportCategory is a comma-separated list that passes
                // through SubstituteEntity. If it is split on commas, a PrimaryEntities value
                // containing a comma adds an extra entry. The same holds for the detail view's
                // list. "multirisk" has a report but no measures.
                return new Dashboard
                {
                    Id = "prevent",
                    SearchPlaceholder = Labels.SearchCompany.Value,
                    Metrics = new[]
                    {
                        new Metric
                        {
                            // The note uses its slots out of order: {1}, then {0}, then {2}. With
                            // PrimaryEntities "Suppliers" and arguments 50, 40 and 10, it reads
                            // "40 of 50 Suppliers Sharing Data, 10 Not Sharing". SubstituteEntity
                            // replaces only the {%...%} tokens and leaves the {n:N0} slots for
                            // later formatting. In the "assessment" metric below, CompanySurvey
                            // appears four times; only Group1Filter and Category tell the copies
                            // apart, and its note also uses a fourth slot, {3}.
                            Id = "sharing",
                            Title = "Data Sharing",
                            Description = SubstituteEntity("{%PRIMARY_ENTITIES_LOWER%} sharing risk assessment data with your organization"),
                            NoteRegularFormat = SubstituteEntity("{1:N0} of {0:N0} {%PRIMARY_ENTITIES%} Sharing Data, {2:N0} Not Sharing"),
                            Palette = Palette.Rating(null),
                            IsStacked = true,
                            Group2Drilldown = "DATA_SHARING_RANK",
                            Reports = new[] { Report.CompanyCompletionSummary },
                            SelectedCategory = MeasurePeriod.Yearly.Code,
                            IsCategoryReversed = true,
                            Measures = new[]
                            {
                                new Measure { Id = Measures.CompanyRisk.ToString("D"), Category = MeasurePeriod.Monthly },
                                new Measure { Id = Measures.CompanyRiskYearly.ToString("D"), Category = MeasurePeriod.Yearly }
                            }
                        },
                        new Metric
                        {
                            Id = "assessment",
                            Title = "Assessment Completion",
                            Description = "risk assessments complete, incomplete, and not started",
                            NoteRegularFormat = SubstituteEntity("{1:N0} of {0:N0} {%PRIMARY_ENTITIES%} with {3} Data, {2:N0} No Data"),
                            Palette = Palette.Rating(null),
                            IsStacked = true,
                            Group1Drilldown = "SURVEY_GROUP_ID",
                            Group2Drilldown = "COMPLETION_STATUS_RANK",
                            Reports = new[] { Report.CompanyCompletionSummary },
                            SelectedCategory = SurveyGroup.Assessment.Code,
                            Measures = new[]
                            {
                                new Measure { Id = Measures.CompanySurvey.ToString("D"), Group1Filter = SurveyGroup.Contacts.Value, Category = SurveyGroup.Contacts },
                                new Measure { Id = Measures.CompanySurvey.ToString("D"), Group1Filter = SurveyGroup.Sites.Value, Category = SurveyGroup.Sites },
                                new Measure { Id = Measures.CompanySurvey.ToString("D"), Group1Filter = SurveyGroup.Questions.Value, Category = SurveyGroup.Questions },
                                new Measure { Id = Measures.CompanySurvey.ToString("D"), Group1Filter = SurveyGroup.Assessment.Value, Category = SurveyGroup.Assessment }
                            }
                        },
                        new Metric
                        {
                            Id = "rating",
                            Title = "Risk Ratings",
                            Description = SubstituteEntity("{%PRIMARY_ENTITIES_LOWER%} with each risk assessment rating"),
                            NoteRegularFormat = SubstituteEntity("{0:N0} {%PRIMARY_ENTITIES%} Rated"),
                            Palette = Palette.Rating(null),
                            RiskId = RiskType.BCP.Code,
                            IsStacked = true,
                            Group2Drilldown = "RISK_RANK",
                            Reports = new[] { Report.CompanyRiskRatings },
                            SelectedCategory = MeasurePeriod.Yearly.Code,
                            IsCategoryReversed = true,
                            Measures = new[]
                            {
                                new Measure { Id = Measures.CompanyRiskRating.ToString("D"), Category = MeasurePeriod.Monthly },
                                new Measure { Id = Measures.CompanyRiskRatingYearly.ToString("D"), Category = MeasurePeriod.Yearly }
                            }
                        },
                        new Metric
                        {
                            Id = "mitigation",
                            Title = "Risk Prevention Actions",
                            Description = SubstituteEntity("{%PRIMARY_ENTITIES_LOWER%} compliant, those who entered prevention action commitment date(s), and those with no action commitment dates"),
                            NoteRegularFormat = SubstituteEntity("{1:N0} of {0:N0} {%PRIMARY_ENTITIES%} Mitigating Risk, {2:N0} Not Mitigating"),
                            Palette = Palette.Rating(null),
                            RiskId = RiskType.BCP.Code,
                            IsStacked = true,
                            Group2Drilldown = "MITIGATION_STATUS_RANK",
                            Reports = new[] { Report.CompanyRiskRatings },
                            SelectedCategory = MeasurePeriod.Yearly.Code,
                            IsCategoryReversed = true,
                            Measures = new[]
                            {
                                new Measure { Id = Measures.CompanyRiskMitigation.ToString("D"), Category = MeasurePeriod.Monthly },
                                new Measure { Id = Measures.CompanyRiskMitigationYearly.ToString("D"), Category = MeasurePeriod.Yearly }
                            }
                        },
                        new Metric
                        {
                            Id = "outage",
                            Title = SubstituteEntity("Annual {%PRIMARY_ENTITY%} Disruptions"),
                            Description = SubstituteEntity("Estimates the reduction in supply disruptions if all {%PRIMARY_ENTITIES_LOWER%} implement assigned risk prevention actions"),
                            NoteRegularFormat = SubstituteEntity("{%PRIMARY_ENTITIES%} cut disruptions by completing risk prevention actions"),
                            Palette = new[] { Palette.Secondary.Value, Palette.Low.Value, Palette.High.Value },
                            IsCounted = false,
                            Reports = new[] { Report.CompanyRiskRatings },
                            Measures = new[]
                            {
                                new Measure { Id = Measures.CompanyTrends.ToString("D"), Group2Filter = 1 }
                            }
                        },
                        new Metric
                        {
                            Id = "multirisk",
                            Title = "Multi-Risk Summary",
                            Description = "Shows multiple risk ratings for each organization. Click on any row to view supplier details.",
                            Reports = new[] { Report.CompanyManagementSummary }
                        }
                    },
                    Recommendations = new[] {
                        new FilterItem { Key = "1", Category = "Not Shared", Value = SubstituteEntity("Follow-up with {%PRIMARY_ENTITIES_LOWER%} who have \"Not Shared\" their data.") },
                        new FilterItem { Key = "2", Category = "Not Started", Value = SubstituteEntity("Check if NORRELIX has the right {%PRIMARY_ENTITY_LOWER%} contacts for {%PRIMARY_ENTITIES_LOWER%} who have \"Not Started\".") },
                        new FilterItem { Key = "3", Category = "Incomplete", Value = SubstituteEntity("Ask {%PRIMARY_ENTITIES_LOWER%} with an \"Incomplete\" assessment to complete it.") },
                        new FilterItem { Key = "4", Category = "Complete", Value = SubstituteEntity("Express appreciation to {%PRIMARY_ENTITIES_LOWER%} whose risk assessment is \"Complete\".") },
                        new FilterItem { Key = "5", Category = "No Commitment Date", Value = SubstituteEntity("Ask {%PRIMARY_ENTITIES_LOWER%} with \"No Commit Date\" to enter dates in the NORRELIX Survey website for completing risk prevention actions. Let them know that they can make use of free training, templates, and support from NORRELIX.") }
                    },
                    ReportCategory = SubstituteEntity("{%PRIMARY_ENTITIES%},Sites")
                };
            }

            // This is a local function that captures profile, so the PREVENT branch above can call
            // it even though it is declared later. It swaps seven fixed tokens for profile values
            // and leaves any other text, including format slots like {0:N0}, untouched. For
            // example, with PrimaryEntity "Supplier", "{%PRIMARY_ENTITY%} Sites Impacted" becomes
            // "Supplier Sites Impacted" and "{%PRIMARY_ENTITY_LOWER%}" becomes "supplier".
            string SubstituteEntity(string value)
            {
                // The replacements run in this order, each on the previous result, so a profile
                // value that contains a later token has that token replaced too. Every argument is
                // evaluated on each call, so a null PrimaryEntity or PrimaryEntities throws at
                // ToLower even when the template lacks that token. ToLower follows the current
                // culture. A null ActivityProperty, CommodityProperty or DivisionProperty simply
                // removes its token, because string.Replace treats a null replacement as empty.
                return value.Replace("{%PRIMARY_ENTITY%}", profile.PrimaryEntity)
                    .Replace("{%PRIMARY_ENTITY_LOWER%}", profile.PrimaryEntity.ToLower())
                    .Replace("{%PRIMARY_ENTITIES%}", profile.PrimaryEntities)
                    .Replace("{%PRIMARY_ENTITIES_LOWER%}", profile.PrimaryEntities.ToLower())
                    .Replace("{%ACTIVITY_PROPERTY%}", profile.ActivityProperty)
                    .Replace("{%COMMODITY_PROPERTY%}", profile.CommodityProperty)
                    .Replace("{%DIVISION_PROPERTY%}", profile.DivisionProperty);
            }

            if ("RESPOND".Equals(id, StringComparison.InvariantCultureIgnoreCase))
            {
                if (isDetail)
                {
                    // The RESPOND detail layout sets only the Id; Metrics, Recommendations,
                    // SearchPlaceholder and ReportCategory keep Dashboard's defaults.
                    return new Dashboard
                    {
                        Id = "respond"
                    };
                }

                // The summary sets SearchPlaceholder to an empty string instead of leaving the
                // default. Its two recommendations have no Category, unlike the PREVENT ones, and
                // ReportCategory is a plain literal that is never substituted.
                return new Dashboard
                {
                    Id = "respond",
                    SearchPlaceholder = string.Empty,
                    Metrics = new[]
                    {
                        new Metric
                        {
                            // "disasters" has a regular and a highlight note and a report, but no
                            // Description, Palette or Measures. In the "map" metric below, measure
                            // Ids are the literals "1" to "3" rather than Measures values. Each
                            // map title is a bare token, so it equals the profile's
                            // ActivityProperty, CommodityProperty or DivisionProperty exactly, or
                            // an empty string when that property is null.
                            Id = "disasters",
                            Title = "Current Disasters",
                            NoteRegularFormat = "{0:N0} Site",
                            NoteHighlightFormat = "{0:N0} Impacted or Unsure",
                            Reports = new[] { Report.CompanyImpactResponseLatest }
                        },
                        new Metric
                        {
                            Id = "impacted",
                            Title = SubstituteEntity("{%PRIMARY_ENTITY%} Sites Impacted"),
                            Description = "Displays the number of disasters surveyed for impact and sites impacted or unsure",
                            NoteRegularFormat = "{0:N0} Disasters with Sites in Area, {1:N0} Sites Impacted or Unsure",
                            Palette = new[] { Palette.Secondary.Value, Palette.High.Value },
                            Reports = new[] { Report.CompanyImpactResponses },
                            SelectedCategory = MeasurePeriod.Monthly.Code,
                            Measures = new[]
                            {
                                new Measure { Id = Measures.CompanyDisasters.ToString("D"), Group2Filter = 1, Category = MeasurePeriod.Monthly },
                                new Measure { Id = Measures.CompanyDisastersYearly.ToString("D"), Group2Filter = 1, Category = MeasurePeriod.Yearly },
                                new Measure { Id = Measures.CompanyImpacts.ToString("D"), Category = MeasurePeriod.Monthly, Order = 2 },
                                new Measure { Id = Measures.CompanyImpactsYearly.ToString("D"), Category = MeasurePeriod.Yearly, Order = 2 }
                            }
                        },
                        new Metric
                        {
                            Id = "responded",
                            Title = "Impact Survey Response",
                            Description = "Displays the trend in hours to respond to impact surveys and percentage responded",
                            NoteRegularFormat = "{0:N0} Avg Hours to Respond, {1:0%} Responded",
                            Palette = new[] { Palette.Secondary.Value, Palette.Primary.Value },
                            Reports = new[] { Report.CompanyImpactResponses },
                            SelectedCategory = MeasurePeriod.Monthly.Code,
                            Measures = new[]
                            {
                                new Measure { Id = Measures.CompanyResponseWeekly.ToString("D"), IsGrouped = false, Category = MeasurePeriod.Weekly },
                                new Measure { Id = Measures.CompanyResponse.ToString("D"), IsGrouped = false, Category = MeasurePeriod.Monthly },
                                new Measure { Id = Measures.CompanyResponseYearly.ToString("D"), IsGrouped = false, Category = MeasurePeriod.Yearly },
                                new Measure { Id = Measures.CompanyRespondedWeekly.ToString("D"), Category = MeasurePeriod.Weekly, Order = 2 },
                                new Measure { Id = Measures.CompanyResponded.ToString("D"), Category = MeasurePeriod.Monthly, Order = 2 },
                                new Measure { Id = Measures.CompanyRespondedYearly.ToString("D"), Category = MeasurePeriod.Yearly, Order = 2 }
                            }
                        },
                        new Metric
                        {
                            Id = "map",
                            Palette = Palette.Rating(Palette.Secondary),
                            Measures = new[]
                            {
                                new Measure { Id = "1", Title = SubstituteEntity("{%ACTIVITY_PROPERTY%}") },
                                new Measure { Id = "2", Title = SubstituteEntity("{%COMMODITY_PROPERTY%}") },
                                new Measure { Id = "3", Title = SubstituteEntity("{%DIVISION_PROPERTY%}") }
                            }
                        }
                    },
                    Recommendations = new[] {
                        new FilterItem { Key = "1", Value = SubstituteEntity("Review listed disasters daily and contact impacted {%PRIMARY_ENTITIES_LOWER%} to understand the impact on your organization.") },
                        new FilterItem { Key = "2", Value = SubstituteEntity("Periodically ask {%PRIMARY_ENTITIES_LOWER%} to review emergency contacts in the NORRELIX Survey website and to respond promptly to disaster impact surveys.") },
                    },
                    ReportCategory = "Crises,Disasters"
                };
            }

            // NEWS ignores isDetail and always returns this layout.
            if ("NEWS".Equals(id, StringComparison.InvariantCultureIgnoreCase))
            {
                // Sets a hex header colour and a header size but no report category or
                // recommendations; its three metrics carry only an Id and a Title, with no
                // measures or reports.
                return new Dashboard
                {
                    Id = "news",
                    HeaderColor = "#0B263A",
                    HeaderSize = "18px",
                    SearchPlaceholder = string.Empty,
                    Metrics = new[]
                    {
                        new Metric
                        {
                            // Only the "company" title below goes through SubstituteEntity, but
                            // that alone still requires a non-null profile with PrimaryEntity and
                            // PrimaryEntities set.
                            Id = "spotlight",
                            Title = "News Spotlight"
                        },
                        new Metric
                        {
                            Id = "company",
                            Title = SubstituteEntity("{%PRIMARY_ENTITY%} News")
                        },
                        new Metric
                        {
                            Id = "general",
                            Title = "General Threat News"
                        }
                    }
                };
            }

            // ANALYSIS also ignores isDetail.
            if ("ANALYSIS".Equals(id, StringComparison.InvariantCultureIgnoreCase))
            {
                // There is a single metric, and SearchPlaceholder, Recommendations and
                // ReportCategory are left at their defaults.
                return new Dashboard
                {
                    Id = "analysis",
                    Metrics = new[]
                    {
                        new Metric
                        {
                            // The "{0:N2}" slots show two decimals, so arguments 3.456 and 0.5
                            // under en-US give "Total 3.46, 0.50 Avg per Site".
                            Id = "exposure",
                            Title = "Average Annual Disasters",
                            Description = "Shows the annual frequency of each natural disaster",
                            NoteRegularFormat = "Total {0:N2}, {1:N2} Avg per Site",
                            Measures = new[]
                            {
                                new Measure { Id = Measures.CompanyExposures.ToString("D") }
                            }
                        }
                    }
                };
            }

            // FINANCIAL ignores isDetail; its recommendations and report category are literals
            // that are never substituted.
            if ("FINANCIAL".Equals(id, StringComparison.InvariantCultureIgnoreCase))
            {
                return new Dashboard
                {
                    Id = "financial",
                    SearchPlaceholder = string.Empty,
                    Metrics = new[]
                    {
                        new Metric
                        {
                            // Reuses the CompanyRiskRating measures of the PREVENT summary
                            // "rating" metric, but sets RiskId to the Financial code instead of
                            // BCP. The "probability" metric below lists two reports and uses the
                            // xlsx file format, where the PREVENT detail "risks" metric uses pdf.
                            Id = "public",
                            Title = "Public Financial Risk",
                            Description = "financial risk ratings for public companies",
                            NoteRegularFormat = SubstituteEntity("{0:N0} {%PRIMARY_ENTITIES%} Rated"),
                            Palette = Palette.Rating(null),
                            RiskId = RiskType.Financial.Code,
                            IsStacked = true,
                            Reports = new[] { Report.CompanyFinancialSummary },
                            SelectedCategory = MeasurePeriod.Yearly.Code,
                            IsCategoryReversed = true,
                            Measures = new[]
                            {
                                new Measure { Id = Measures.CompanyRiskRating.ToString("D"), Category = MeasurePeriod.Monthly },
                                new Measure { Id = Measures.CompanyRiskRatingYearly.ToString("D"), Category = MeasurePeriod.Yearly }
                            }
                        },
                        new Metric
                        {
                            Id = "probability",
                            Title = "Company Financial Risk",
                            Description = SubstituteEntity("Lists {%PRIMARY_ENTITY_LOWER%}'s current financial health score and annual history"),
                            NoteRegularFormat = "Probability of financial stability for the next 12 months",
                            FileFormat = "xlsx",
                            Palette = new[] { Palette.Primary.Value },
                            RiskId = RiskType.Financial.Code,
                            Reports = new[] { Report.CompanyFinancialAssessment, Report.FinancialHealthReport },
                            Measures = new[]
                            {
                                new Measure { Id = Measures.FinancialHealth.ToString("D"), IsGrouped = false }
                            }
                        }
                    },
                    Recommendations = new[] {
                        new FilterItem { Key = "1", Value = "Review the financial report of High and Medium risk companies monthly and pay attention to significant company news." },
                        new FilterItem { Key = "2", Value = "Consider creating a contingency plan for key companies." }
                    },
                    ReportCategory = "Financial"
                };
            }

            if ("SETTINGS".Equals(id, StringComparison.InvariantCultureIgnoreCase))
            {
                // SETTINGS returns a Dashboard with only its Id set, whatever isDetail is.
                return new Dashboard
                {
                    Id = "settings"
                };
            }

            // The id matched here contains a slash, but the Dashboard comes back with Id
            // "accounts", so a caller cannot recover the matched id from the result.
            if ("MANAGE/ACCOUNTS".Equals(id, StringComparison.InvariantCultureIgnoreCase))
            {
                return new Dashboard
                {
                    Id = "accounts",
                    Metrics = new[]
                    {
                        new Metric
                        {
                            // The Title holds a composite slot, {0}, unlike every other title in
                            // this method. This metric sets NoteHighlight and NoteRegular rather
                            // than the NoteHighlightFormat and NoteRegularFormat properties used
                            // elsewhere, and both note texts end with a space.
                            Id = "accounts",
                            Title = "Email must include {0}. ",
                            NoteHighlight = "New users can self-register if they are able to verify access to their email account within the listed domain(s). ",
                            NoteRegular = "New users cannot self-register. ",
                            Description = "Job Title is not required. If you check Program Manager, the person will have all administrator features, including use of the Accounts form."
                        }
                    },
                    ReportCategory = "Usage"
                };
            }

            // Any other id, including null and the empty string, gets a Dashboard with every
            // property at its default, so the method never returns null.
            return new Dashboard();
        }
    }
}
