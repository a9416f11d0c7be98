/*
 * Declares the AutoMapper maps between playlist, network and firmware models and their view-model
 * or configuration counterparts, with most pairs registered in both directions. The
 * PlaylistItem-to-view-model map fills PlaylistItem from the whole source item and flattens
 * InventoryItem fields onto the view model. Its Duration is the file's length multiplied by
 * RepetitionCount, so a 30-second file repeated 3 times shows 90 seconds.
 */
using AutoMapper;
using SELVEVIK.Controls.UserControls.ContentManagement.Playlists;
using SELVEVIK.Controls.UserControls.Firmware;
using SELVEVIK.Controls.UserControls.Network;
using SELVEVIK.Controls.UserControls.Upload;
using SELVEVIK.Models;

namespace SELVEVIK.Controls
{
    public static class ModelMapper
    {
        /// <summary>
        /// Registers the maps on the configuration of AutoMapper's static Mapper; this must run, inside
        /// the one Mapper.Initialize, before any Mapper.Map call that uses these types.
        /// </summary>
        public static void AutoMap(IMapperConfigurationExpression cfg)
        {
            // Thumbnail is ignored, so mapping a view model back never writes a thumbnail onto the
            // item.
            cfg.CreateMap<PlaylistItemViewModel, PlaylistItem>()
                .ForMember(p => p.Thumbnail, opt => opt.Ignore());
            cfg.CreateMap<Playlist, PlaylistViewModel>();
            cfg.CreateMap<PlaylistViewModel, Playlist>();
            // RepetitionCount is mapped last: its setter sends the item back only when it differs
            // from PlaylistItem, which is then already the mapped one.
            cfg.CreateMap<PlaylistItem, PlaylistItemViewModel>()
                .ForMember(pvm => pvm.RepetitionCount, opt => opt.SetMappingOrder(1))
                .ForMember(pvm => pvm.PlaylistItem, opt => opt.MapFrom(p => p))
                .ForMember(pvm => pvm.Name, opt => opt.MapFrom(p => p.InventoryItem.FileName))
                .ForMember(pvm => pvm.Duration, opt => opt.MapFrom(p => new System.TimeSpan(p.InventoryItem.Duration.Ticks * p.RepetitionCount)))
                .ForMember(pvm => pvm.FadeLeft, opt => opt.MapFrom(p => p.FadingBlockLeft))
                .ForMember(pvm => pvm.FadeRight, opt => opt.MapFrom(p => p.FadingBlockRight))
                .ForMember(pvm => pvm.CanDecode, opt => opt.MapFrom(p => p.InventoryItem.CanDecode))
                .ForMember(pvm => pvm.IsFound, opt => opt.MapFrom(p => p.InventoryItem.IsFound));

            // NeedsUpdate is true only when the device both requires an update and is assigned,
            // and Status is not filled from the network side.
            cfg.CreateMap<NetworkConfiguration, FirmwareUpdateConfiguration>()
                .ForMember(f => f.Status, o => o.Ignore())
                .ForMember(f => f.NeedsUpdate, o => o.MapFrom(n => n.IsUpdateRequired && n.IsAssigned));

            // Role is ignored, so mapping onto an existing network configuration leaves its Role
            // as it was.
            cfg.CreateMap<FirmwareUpdateConfiguration, NetworkConfiguration>()
                .ForMember(f => f.Role, n => n.Ignore());

            // IsSupported uses System.Version ordering, so revision 3.0.0 or 3.1.0 passes and
            // 2.9.0 fails. IsAuthorized and IsConnected take their values from members with
            // different names.
            cfg.CreateMap<NetworkConfiguration, UploadConfiguration>()
                .ForMember(u => u.IsSupported, o => o.MapFrom(n => n.Revision >= new System.Version(3, 0, 0)))
                .ForMember(u => u.IsAuthorized, o => o.MapFrom(n => n.IsAuthenticated))
                .ForMember(u => u.IsConnected, o => o.MapFrom(n => n.IsOnline));

            cfg.CreateMap<FirmwareUpdateStatus, FirmwareUpdateConfiguration>();
            cfg.CreateMap<FirmwareUpdateConfiguration, FirmwareUpdateStatus>();
            
            // The self-map lets one NetworkConfigurationViewModel be copied member by member onto
            // another instance.
            cfg.CreateMap<NetworkConfigurationViewModel, NetworkConfigurationViewModel>();
            // Configuration is filled from the whole source NetworkConfiguration, not from one of
            // its members.
            cfg.CreateMap<NetworkConfiguration, NetworkConfigurationViewModel>()
                .ForMember(nvm => nvm.Configuration, opt => opt.MapFrom(n => n));
            cfg.CreateMap<NetworkConfigurationViewModel, NetworkConfiguration>();
        }
    }
}
