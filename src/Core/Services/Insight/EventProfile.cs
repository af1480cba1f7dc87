/*
 * Defines AutoMapper maps that bring incidents, forecasts and stories from data transfer types
 * into Insight models, converting decimal coordinates to double. Incidents and forecasts are then
 * both mapped into the shared Disaster and DisasterDetail models.
 */
using AutoMapper;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.DataTransfers;
using static DraveRa.Insight.Wasm.Resources;

namespace DraveRa.Core.Services.Insight;

public class EventProfile : Profile
{
    public EventProfile() {
        // Full type names are needed because both imported namespaces declare Incident, Forecast
        // and Story.
        CreateMap<DraveRa.Core.DataTransfers.Incident, DraveRa.Core.Models.Insight.Incident>()
            .ForMember(dst => dst.Latitude, opt => opt.MapFrom(src => decimal.ToDouble(src.Latitude)))
            .ForMember(dst => dst.Longitude, opt => opt.MapFrom(src => decimal.ToDouble(src.Longitude)));

        CreateMap<DraveRa.Core.DataTransfers.Forecast, DraveRa.Core.Models.Insight.Forecast>()
            .ForMember(dst => dst.Latitude, opt => opt.MapFrom(src => decimal.ToDouble(src.Latitude)))
            .ForMember(dst => dst.Longitude, opt => opt.MapFrom(src => decimal.ToDouble(src.Longitude)));

        CreateMap<DraveRa.Core.Models.Insight.Incident, DraveRa.Core.Models.Insight.Disaster>()
            .ForMember(dst => dst.Group, opt => opt.MapFrom(src => Labels.GroupIncident.Value));

        CreateMap<DraveRa.Core.Models.Insight.Forecast, DraveRa.Core.Models.Insight.Disaster>()
            .ForMember(dst => dst.Group, opt => opt.MapFrom(src => Labels.GroupForecast.Value))
            .ForMember(dst => dst.IsForecast, opt => opt.MapFrom(src => true));

        CreateMap<DraveRa.Core.Models.Insight.Incident, DraveRa.Core.Models.Insight.DisasterDetail>();

        CreateMap<DraveRa.Core.Models.Insight.Forecast, DraveRa.Core.Models.Insight.DisasterDetail>()
            .ForMember(dst => dst.IsForecast, opt => opt.MapFrom(src => true));

        CreateMap<DraveRa.Core.DataTransfers.Story, DraveRa.Core.Models.Insight.Story>();
    }
}
