/*
 * Sets up AutoMapper maps that turn geographic data transfer records into map view models.
 * Entities, incidents and sites become MapPoint, site proximities become MapLine, and MapPoint in
 * turn becomes LatLngLiteral, so a GeoSite can reach a LatLngLiteral in two mapping steps. Each
 * explicit coordinate member converts decimal to double on the way.
 */
using AutoMapper;
using DraveRa.Core.DataTransfers;
using DraveRa.Core.Models.Insight.Map;
using DraveRa.Core.Views.Map.Google.Coordinates;
using static DraveRa.Insight.Wasm.Resources;

namespace DraveRa.Core.Services.Insight;

public class AreaProfile : Profile
{
    public AreaProfile() {
        // Lat and Lng are set explicitly because their names differ from Latitude and Longitude,
        // so name matching would leave them unset.
        CreateMap<MapPoint, LatLngLiteral>()
            .ForMember(dst => dst.Lat, opt => opt.MapFrom(src => src.Latitude))
            .ForMember(dst => dst.Lng, opt => opt.MapFrom(src => src.Longitude));

        CreateMap<GeoEntity, MapPoint>()
            .ForMember(dst => dst.Latitude, opt => opt.MapFrom(src => decimal.ToDouble(src.Latitude)))
            .ForMember(dst => dst.Longitude, opt => opt.MapFrom(src => decimal.ToDouble(src.Longitude)));

        CreateMap<GeoIncident, MapPoint>()
            .ForMember(dst => dst.Latitude, opt => opt.MapFrom(src => decimal.ToDouble(src.Latitude)))
            .ForMember(dst => dst.Longitude, opt => opt.MapFrom(src => decimal.ToDouble(src.Longitude)));

        // Maps by matching property names only, with no member overridden.
        CreateMap<ForecastIncident, AreaGroup>();

        CreateMap<GeoArea, MapArea>();

        CreateMap<GeoGroup, AreaGroup>();

        CreateMap<GeoSummary, AreaSummary>();

        CreateMap<GeoSite, MapPoint>()
            .ForMember(dst => dst.Latitude, opt => opt.MapFrom(src => decimal.ToDouble(src.Latitude)))
            .ForMember(dst => dst.Longitude, opt => opt.MapFrom(src => decimal.ToDouble(src.Longitude)));

        CreateMap<SiteProximity, MapLine>()
            .ForMember(dst => dst.FromLatitude, opt => opt.MapFrom(src => decimal.ToDouble(src.FromLatitude)))
            .ForMember(dst => dst.FromLongitude, opt => opt.MapFrom(src => decimal.ToDouble(src.FromLongitude)))
            .ForMember(dst => dst.ToLatitude, opt => opt.MapFrom(src => decimal.ToDouble(src.ToLatitude)))
            .ForMember(dst => dst.ToLongitude, opt => opt.MapFrom(src => decimal.ToDouble(src.ToLongitude)))
            .ForMember(dst => dst.Distance, opt => opt.MapFrom(src => decimal.ToDouble(src.Distance)));
    }
}
