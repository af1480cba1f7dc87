/*
 * Declares AutoMapper maps between data transfer types (DT) and the app's own models, mostly by
 * property-name matching. Contacts, sites, site attributes and site details map both ways, while
 * companies, documents and reports map inward only. Documents and reports reach DT.RenderContext
 * by way of RemoteFile, and blobs map to it directly.
 */
using AutoMapper;
using DraveRa.Core.Models;
using DraveRa.Core.Models.Insight;
using DT = DraveRa.Core.DataTransfers;

namespace DraveRa.Core.Services.Insight;

public class EntityProfile : Profile
{
    public EntityProfile() {
        CreateMap<DT.Company, Company>();

        CreateMap<Contact, DT.Contact>()
            .ReverseMap();

        CreateMap<Site, DT.Site>()
            .ReverseMap();

        CreateMap<SiteAttribute, DT.SiteAttribute>()
            .ReverseMap();

        CreateMap<SiteDetail, DT.SiteDetail>()
            .ReverseMap();

        CreateMap<DT.Document, Document>();

        CreateMap<Document, RemoteFile>()
            .ForMember(dst => dst.Name, opt => opt.MapFrom(src => src.Name))
            .ForMember(dst => dst.Format, opt => opt.MapFrom(src => src.Format));

        CreateMap<DT.Report, Report>();

        CreateMap<Report, RemoteFile>()
            .ForMember(dst => dst.FileName, opt => opt.MapFrom(src => src.FileName));

        CreateMap<RemoteFile, DT.RenderContext>();

        // A blob is rendered from its container as well.
        CreateMap<Blob, DT.RenderContext>();

        CreateMap<RenderNameValue, DT.RenderParameter>();
    }
}
