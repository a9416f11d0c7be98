/*
 * Declares how discovery, status and panel data convert into NetworkConfiguration and
 * event-argument types, turning role and mode strings into enum values and a numeric revision into
 * a Version.
 */
using AutoMapper;
using SELVEVIK.Controllers.Player;
using SELVEVIK.Models;
using SELVEVIK.Services.Discovery;
using System;
using System.Globalization;
using System.Linq.Expressions;

namespace SELVEVIK.Controllers
{
    public static class ModelMapper
    {
        /// <summary>
        /// Registers every mapping of this layer on the configuration that the one Mapper.Initialize at
        /// start hands in, so it must run before any Map call in this layer.
        /// </summary>
        public static void AutoMap(IMapperConfigurationExpression cfg)
        {
            cfg.CreateMap<NetworkConfiguration, NetworkConfiguration>();
            cfg.CreateMap<NetworkConfiguration, FirmwareUpdateStatus>();

            cfg
                .CreateMap<DiscoveredPanelEventArgs, NetworkConfiguration>()
                .ForMember(n => n.Address, opt => opt.MapFrom(d => d.Address.ToString(CultureInfo.InvariantCulture)))
                .ForMember(n => n.Role, opt =>
                {
                    // A null Role stays null; any other string must exactly name a Role member or
                    // Enum.Parse throws.
                    opt.MapFrom(d => (d.Role != null) ? Enum.Parse(typeof(Role), d.Role) : null);
                });

            cfg.CreateMap<NetworkConfiguration, StatusCheckEventArgs>();

            // Here Role and Mode are parsed without a null check, so a null or unknown string
            // throws during mapping.
            cfg
                .CreateMap<StatusCheckedEventArgs, NetworkConfiguration>()
                .ForMember(n => n.Role, opt => opt.MapFrom(p => Enum.Parse(typeof(Role), p.Role)))
                .ForMember(n => n.Mode, opt => opt.MapFrom(p => Enum.Parse(typeof(Mode), p.Mode)));

            cfg.CreateMap<DiscoverPanel, DiscoveredPanelEventArgs>();
            // Revision becomes major.0.0, so 3 gives 3.0.0; a negative value makes the Version
            // constructor throw.
            cfg
                .CreateMap<Panel, StatusCheckedEventArgs>()
                .ForMember(e => e.Revision, opt => opt.MapFrom(p => new Version((int)p.Revision, 0, 0)));
        }
    }
}
