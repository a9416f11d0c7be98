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
        /// Registers the maps on AutoMapper's static Mapper; this must run before any Mapper.Map
        /// call that uses these types.
        /// </summary>
        public static void AutoMap()
        {
            Mapper.CreateMap<PlaylistItemViewModel, PlaylistItem>()
                .ForMember(p => p.Thumbnail, opt => opt.Ignore());
            Mapper.CreateMap<Playlist, PlaylistViewModel>();
            Mapper.CreateMap<PlaylistViewModel, Playlist>();
            Mapper.CreateMap<PlaylistItem, PlaylistItemViewModel>()
                .ForMember(pvm => pvm.PlaylistItem, opt => opt.MapFrom(p => p))
                .ForMember(pvm => pvm.Name, opt => opt.MapFrom(p => p.InventoryItem.FileName))
                .ForMember(pvm => pvm.Duration, opt => opt.MapFrom(p => new System.TimeSpan(p.InventoryItem.Duration.Ticks * p.RepetitionCount)))
                .ForMember(pvm => pvm.FadeLeft, opt => opt.MapFrom(p => p.FadingBlockLeft))
                .ForMember(pvm => pvm.FadeRight, opt => opt.MapFrom(p => p.FadingBlockRight))
                .ForMember(pvm => pvm.CanDecode, opt => opt.MapFrom(p => p.InventoryItem.CanDecode))
                .ForMember(pvm => pvm.IsFound, opt => opt.MapFrom(p => p.InventoryItem.IsFound));

            Mapper.CreateMap<NetworkConfiguration, FirmwareUpdateConfiguration>()
                .ForMember(f => f.Status, o => o.Ignore())
                .ForMember(f => f.NeedsUpdate, o => o.MapFrom(n => n.IsUpdateRequired && n.IsAssigned));

            Mapper.CreateMap<FirmwareUpdateConfiguration, NetworkConfiguration>()
                .ForMember(f => f.Role, n => n.Ignore());

            Mapper.CreateMap<NetworkConfiguration, UploadConfiguration>()
                .ForMember(u => u.IsSupported, o => o.MapFrom(n => n.Revision >= new System.Version(3, 0, 0)))
                .ForMember(u => u.IsAuthorized, o => o.MapFrom(n => n.IsAuthenticated))
                .ForMember(u => u.IsConnected, o => o.MapFrom(n => n.IsOnline));

            Mapper.CreateMap<FirmwareUpdateStatus, FirmwareUpdateConfiguration>();
            Mapper.CreateMap<FirmwareUpdateConfiguration, FirmwareUpdateStatus>();
            
            // Self-map, so one view model can be copied onto another.
            Mapper.CreateMap<NetworkConfigurationViewModel, NetworkConfigurationViewModel>();
            Mapper.CreateMap<NetworkConfiguration, NetworkConfigurationViewModel>()
                .ForMember(nvm => nvm.Configuration, opt => opt.MapFrom(n => n));
            Mapper.CreateMap<NetworkConfigurationViewModel, NetworkConfiguration>();
        }
    }
}
