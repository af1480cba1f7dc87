namespace DraveRa.Core;

/// <summary>
/// Measure ids of the backend; the number is sent as the MeasureId. Distance and BOUNDARY are also
/// the keys of the area styles on the map.
/// </summary>
public enum Measures
{
    CompanyDisasters = 101, CompanyDisastersYearly, CompanyImpacts, CompanyImpactsYearly,
    CompanyResponseWeekly, CompanyResponse, CompanyResponseYearly,
    CompanyRespondedWeekly, CompanyResponded, CompanyRespondedYearly,
    CompanyRating, CompanyMitigation, CompanyMitigationYearly, Outage, CompanyRatingTrend,
    CompanyRisk, CompanyRiskYearly, CompanySurvey, CompanyRiskRating, CompanyRiskRatingYearly,
    CompanyRiskMitigation, CompanyRiskMitigationYearly, CompanyTrends, CompanyExposures, FinancialHealth,
    Distance = 351,
    BOUNDARY = 354
}
