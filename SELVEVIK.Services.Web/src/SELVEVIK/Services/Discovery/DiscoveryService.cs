/*
 * Finds panels on the IPv4 subnet of one network adapter. Discover derives the directed broadcast
 * address from the adapter's first IPv4 address and mask and sends one query. It then parses each
 * UDP reply as JSON into a DiscoverPanel until two seconds have passed. Each MAC is reported once
 * per call through DiscoveredPanel, and later replies from a MAC already seen are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SELVEVIK.Services.Web;

namespace SELVEVIK.Services.Discovery
{
    /// <summary>
    /// Sends "SELVEVIK DISCOVER" by UDP to the broadcast address of one network adapter and collects
    /// the panels' JSON answers for two seconds, one DiscoveredPanel per MAC.
    /// </summary>
    public class DiscoveryService
    {
        public const int DiscoveryPort = 40100;

        private readonly string adapterId;

        public event EventHandler<DiscoveredPanelEventArgs> DiscoveredPanel;

        public DiscoveryService(string adapterId)
        {
            this.adapterId = adapterId;
        }

        public async Task Discover()
        {
            // First throws InvalidOperationException if no adapter has this id or the adapter has
            // no IPv4 address.
            var unicast = NetworkInterface.GetAllNetworkInterfaces().First(n => n.Id == adapterId).GetIPProperties()
                .UnicastAddresses.First(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
            var address = BitConverter.ToUInt32(unicast.Address.GetAddressBytes(), 0);
            var mask = BitConverter.ToUInt32(unicast.IPv4Mask.GetAddressBytes(), 0);
            var broadcast = new IPEndPoint(new IPAddress(BitConverter.GetBytes(address | ~mask)), DiscoveryPort);
            var found = new HashSet<PhysicalAddress>();

            // Bound to the adapter's own address on a free port, so the query goes out through
            // that adapter and the replies come back to this socket.
            using (var client = new UdpClient(new IPEndPoint(unicast.Address, 0)) { EnableBroadcast = true })
            {
                var query = Encoding.UTF8.GetBytes("SELVEVIK DISCOVER");
                await client.SendAsync(query, query.Length, broadcast);

                // One deadline covers the whole collection rather than each reply, so Discover
                // returns after two seconds even while replies keep arriving.
                var deadline = Task.Delay(TimeSpan.FromSeconds(2));
                while (true)
                {
                    var receive = client.ReceiveAsync();
                    // When the deadline wins, the pending receive is left unawaited and the using
                    // block disposes the client.
                    if (await Task.WhenAny(receive, deadline) == deadline)
                    {
                        return;
                    }

                    // A reply that is not JSON, lacks a field or holds an unparsable version
                    // throws, and that exception ends Discover.
                    var answer = JObject.Parse(Encoding.UTF8.GetString((await receive).Buffer));
                    var panel = new DiscoverPanel
                    {
                        Address = (string)answer["address"],
                        Mac = ((string)answer["mac"]).ToPhysicalAddress(),
                        Name = (string)answer["name"],
                        Role = (string)answer["role"],
                        Api = Version.Parse((string)answer["api"]),
                        Revision = Version.Parse((string)answer["revision"])
                    };

                    // Add returns false for a MAC already in the set, and PhysicalAddress compares
                    // by its bytes.
                    if (found.Add(panel.Mac))
                    {
                        DiscoveredPanel?.Invoke(this, new DiscoveredPanelEventArgs { Panel = panel });
                    }
                }
            }
        }

        public class DiscoveredPanelEventArgs : EventArgs
        {
            public DiscoverPanel Panel { get; set; }
        }
    }
}
