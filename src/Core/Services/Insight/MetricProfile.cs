/*
 * Registers AutoMapper maps from the insight transfer objects to the matching insight models.
 * Members with the same names are copied by convention, and only the measure maps set members
 * explicitly.
 */
using DraveRa.Core.DataTransfers;
using AutoMapper;

namespace DraveRa.Core.Services.Insight; 

public class MetricProfile : Profile {
  public MetricProfile() {
    _ = CreateMap<Risk, Models.Insight.Risk>();
    _ = CreateMap<RiskRating, Models.Insight.RiskRating>();
    _ = CreateMap<RiskCompany, Models.Insight.RiskCompany>();
    _ = CreateMap<CompanyRisk, Models.Insight.CompanyRisk>();
    _ = CreateMap<MeasureGroup, Models.Insight.MeasureGroup>();
    // Id is taken from MeasureId and turned into a string, while the other members of Measure are
    // matched by name.
    _ = CreateMap<MeasureValue, Models.Insight.Measure>()
        .ForMember(dst => dst.Id, opt =>opt.MapFrom(src => src.MeasureId.ToString()));
    // Measure is built from the whole source, so it depends on the MeasureValue-to-Measure map in
    // this profile.
    _ = CreateMap<MeasureValue, Models.Insight.MeasureValue>()
        .ForMember(dst => dst.Measure, opt =>opt.MapFrom(src => src));
  }
}
