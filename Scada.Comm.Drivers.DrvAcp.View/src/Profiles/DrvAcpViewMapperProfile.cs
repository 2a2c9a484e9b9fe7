/*
 * Declares the AutoMapper maps the view uses: two-way copies between editor rows and stored read
 * and write configs, and one-way maps that turn a browsed node into a new read or write row.
 */
using AutoMapper;

using Scada.Comm.Drivers.DrvAcp.Common;

namespace Scada.Comm.Drivers.DrvAcp.View.Profiles
{
    public class DrvAcpViewMapperProfile : Profile
    {
        public DrvAcpViewMapperProfile()
        {
            // Configure mapping for WriteItem to WriteConfig
            CreateMap<WriteItem, WriteConfig>();
            CreateMap<WriteConfig, WriteItem>();

            // Configure mapping for ReadItem to ReadConfig
            CreateMap<ReadItem, ReadConfig>();
            CreateMap<ReadConfig, ReadItem>();

            // Add mapping from AcpNode to ReadItem
            CreateMap<AcpNode, ReadItem>()
                .ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.Content.NodeName))
                .ForMember(dest => dest.TagCode, opt => opt.MapFrom(src => src.Content.NodeName))
                .ForMember(dest => dest.VarName, opt => opt.MapFrom(src => src.Content.NodeName))
                .ForMember(dest => dest.DataType, opt => opt.MapFrom(src => string.Empty))
                .AfterMap((src, dest) =>
                {
                    // Runs after member mapping, so a row made from a node starts active and
                    // scalar; a node named Temp1 yields display name, tag code and variable name
                    // all Temp1, with an empty data type.
                    dest.Active = true;
                    dest.IsArray = false;
                });

            // Add mapping from AcpNode to WriteItem
            CreateMap<AcpNode, WriteItem>()
                .ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.Content.NodeName))
                .ForMember(dest => dest.CmdCode, opt => opt.MapFrom(src => src.Content.NodeName))
                .ForMember(dest => dest.VarName, opt => opt.MapFrom(src => src.Content.NodeName))
                .ForMember(dest => dest.DataType, opt => opt.MapFrom(src => string.Empty))
                .AfterMap((src, dest) =>
                {
                    // A write row made from a node gets command number 0 and is scalar; its
                    // display name, command code and variable name all copy the node name.
                    dest.CmdNum = 0;
                    dest.IsArray = false;
                });
        }
    }
}
