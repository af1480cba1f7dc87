/*
 * Registers AutoMapper maps between domain, user and filter transfer objects and the insight
 * models. License and user filter maps go both ways through ReverseMap, so models can be turned
 * back into transfer objects. A site filter can also be shown as a MeasureValue, with its Name and
 * Value in the first group's name and value.
 */
using Data=DraveRa.Core.DataTransfers;
using AutoMapper;

namespace DraveRa.Core.Services.Insight; 

public class ProfileProfile: Profile {
  public ProfileProfile() {
    _ = CreateMap<Data.Domain, Models.Insight.Domain>();
    _ = CreateMap<Data.UserProfile, Models.Insight.UserProfile>();
    _ = CreateMap<Data.UserLicense, Models.Insight.UserLicense>().ReverseMap();
    _ = CreateMap<Data.UserFilter, Models.Insight.UserFilter>().ReverseMap();
    _ = CreateMap<Data.SiteFilter, Models.Insight.SiteFilter>();
    _ = CreateMap<Data.SiteFilter, Models.Insight.MeasureValue>()
      .ForMember(dst => dst.Id, opt =>opt.MapFrom(src => src.Id))
      .ForMember(dst => dst.Group1Name, opt =>opt.MapFrom(src => src.Name))
      .ForMember(dst => dst.Group1Value, opt =>opt.MapFrom(src => src.Value));
    // This reverses the map above but yields the model SiteFilter, not the transfer type.
    _ = CreateMap<Models.Insight.MeasureValue, Models.Insight.SiteFilter>()
      .ForMember(dst => dst.Id, opt =>opt.MapFrom(src => src.Id))
      .ForMember(dst => dst.Name, opt =>opt.MapFrom(src => src.Group1Name))
      .ForMember(dst => dst.Value, opt =>opt.MapFrom(src => src.Group1Value));
  }
}
