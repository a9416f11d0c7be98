/*
 * Builds a Panel snapshot of one device from its web API. Check creates a web service for the
 * stored address, port and MAC. It starts six info and config requests at once, awaits them all,
 * and copies their fields into a Panel. The firmware string passes through one regex twice: once
 * to get a major.minor.build version and once to see whether anything follows it. Revision is
 * always V3 here, and the integer API number becomes a Version whose minor and build are zero.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using SELVEVIK.Services.Discovery;
using SELVEVIK.Services.Web;

namespace SELVEVIK.Services.Status
{
    public class StatusService
    {
        private readonly string address;
        private readonly int port;
        private readonly PhysicalAddress mac;
        private readonly WebServiceFactory factory;

        public StatusService(string address, int port, PhysicalAddress mac, WebServiceFactory factory)
        {
            this.address = address;
            this.port = port;
            this.mac = mac;
            this.factory = factory;
        }

        public async Task<Panel> Check()
        {
            // Each Check builds a fresh service from the factory, so no request state carries over
            // between calls.
            var service = factory.Create(address, port, mac);

            // All six requests start before the first await, so they run concurrently. Awaiting
            // them in sequence only orders how the results are collected, and an exception from
            // any request surfaces at its own await.
            var generalTask = service.GetInfoGeneral();
            var versionTask = service.GetInfoVersion();
            var displayTask = service.GetInfoDisplay();
            var remoteTask = service.GetInfoRemote();
            var driverboxTask = service.GetInfoService();
            var networkTask = service.GetConfigNetwork();

            var general = await generalTask;
            var version = await versionTask;
            var display = await displayTask;
            var remote = await remoteTask;
            var driverbox = await driverboxTask;
            var network = await networkTask;

            // A display response without driverBox gives Dimension Size.Empty. As an example, API
            // version 3 becomes Api 3.0.0.
            return new Panel
            {
                Address = address,
                Mac = mac,
                Name = general.Name,
                Role = general.Role,
                Mode = general.Mode,
                PlayingContent = general.Album.Name,
                Dimension = display.DriverBox == null
                    ? System.Windows.Size.Empty
                    : new System.Windows.Size(display.DriverBox.Width, display.DriverBox.Height),
                Rotation = display.Rotation,
                Api = new Version(version.Api.Version, 0, 0),
                Revision = DiscoverPanel.Revisions.V3,
                Firmware = ExtractFirmwareVersion(version.Firmware.Version),
                IsOfficial = IsOfficialRelease(version.Firmware.Version),
                HasRemote = remote.Usb.Present,
                HasFactoryData = driverbox.DriverBox.HasFactoryData,
                IsIdentifying = IsIdentifyingState(general.State),
                CanStream = general.Streaming.Enabled,
                Dhcp = network.Dhcp,
                StaticIp = network.Static.Address,
                StaticSubnet = network.Static.Netmask,
                StaticGateway = network.Static.Gateway,
            };
        }

        /// <summary>
        /// Example: "1.4.12-rc1" matches major 1, minor 4 and build 12, which gives Version 1.4.12.
        /// With no match every group is empty, so the text becomes "..", TryParse fails and 0.0.0
        /// is returned. A component too large for an int also fails TryParse and falls back to
        /// 0.0.0.
        /// </summary>
        private static Version ExtractFirmwareVersion(string version)
        {
            var match = FirmwareMatch(version);
            var value = string.Format("{0}.{1}.{2}", match.Groups["major"].Value, match.Groups["minor"].Value, match.Groups["build"].Value);
            Version parsed;

            return Version.TryParse(value, out parsed) ? parsed : new Version(0, 0, 0);
        }

        /// <summary>
        /// Official means nothing follows the build number. "2.0.1" gives true, while "2.0.1-beta"
        /// gives false because postfix is "-beta".
        /// </summary>
        private static bool IsOfficialRelease(string version)
        {
            return FirmwareMatch(version).Groups["postfix"].Value == string.Empty;
        }

        /// <summary>
        /// The postfix group takes the rest of the string after major.minor.build.
        /// </summary>
        private static Match FirmwareMatch(string version)
        {
            // The pattern is not anchored, so any text before the first digit triple is skipped;
            // "v2.0.1" still yields 2.0.1.
            return Regex.Match(version, @"(?<major>[0-9]{1,})\.(?<minor>[0-9]{1,})\.(?<build>[0-9]{1,})(?<postfix>.*)");
        }

        /// <summary>
        /// Any other state, including null or a different casing, counts as not identifying.
        /// </summary>
        private static bool IsIdentifyingState(string state)
        {
            return state == "Identify";
        }
    }
}
