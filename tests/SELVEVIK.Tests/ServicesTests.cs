using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SELVEVIK.Services.Discovery;
using SELVEVIK.Services.Status;
using SELVEVIK.Services.Web;
using Xunit;

namespace SELVEVIK.Tests
{
    public class ServicesTests
    {
        [Theory]
        [InlineData("2.3.41", true)]
        [InlineData("2.3.41-rc", false)]
        public async Task StatusCheckReadsThePanelsAnswers(string firmware, bool official)
        {
            var answers = new Dictionary<string, string>
            {
                ["/api/info/general"] = "{\"mode\":\"Player\",\"role\":\"Master\",\"name\":\"Panel 1\",\"state\":\"Identify\",\"streaming\":{\"enabled\":true},\"album\":{\"name\":\"Show\"}}",
                ["/api/info/version"] = "{\"api\":{\"version\":3},\"firmware\":{\"version\":\"" + firmware + "\"}}",
                ["/api/info/display"] = "{\"driverBox\":{\"width\":20,\"height\":36},\"rotation\":90}",
                ["/api/info/remote"] = "{\"usb\":{\"present\":true}}",
                ["/api/info/service"] = "{\"driverBox\":{\"hasFactoryData\":true}}",
                ["/api/config/network"] = "{\"dhcp\":false,\"static\":{\"address\":\"10.0.0.5\",\"gateway\":\"10.0.0.1\",\"netmask\":\"255.255.255.0\"}}",
            };
            // The listener answers as many requests as there are endpoints; a path missing from
            // the dictionary throws in the serving task and fails the await below.
            var (listener, port, serving) = Serve(answers.Count, context =>
            {
                var body = Encoding.UTF8.GetBytes(answers[context.Request.Url.AbsolutePath]);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });

            var mac = "02:00:00:00:00:0a".ToPhysicalAddress();
            var panel = await new StatusService("127.0.0.1", port, mac, new WebServiceFactory()).Check();
            await serving;
            listener.Stop();

            Assert.Equal(new[] { "Panel 1", "Master", "Player", "Show", "10.0.0.5", "255.255.255.0", "10.0.0.1" },
                new[] { panel.Name, panel.Role, panel.Mode, panel.PlayingContent, panel.StaticIp, panel.StaticSubnet, panel.StaticGateway });
            Assert.Equal(new System.Windows.Size(20, 36), panel.Dimension);
            Assert.Equal(90, panel.Rotation);
            // The API version is given as the integer 3 and read as 3.0.0.
            Assert.Equal(new Version(3, 0, 0), panel.Api);
            Assert.Equal(new Version(2, 3, 41), panel.Firmware);
            // "2.3.41-rc" still yields version 2.3.41; only the suffix makes it unofficial.
            Assert.Equal(official, panel.IsOfficial);
            Assert.True(panel.IsIdentifying && panel.CanStream && panel.HasRemote && panel.HasFactoryData && !panel.Dhcp);
            // The colon-separated MAC given to the service must come back equal to the parsed hex
            // form.
            Assert.Equal(PhysicalAddress.Parse("02000000000A"), panel.Mac);
        }

        [Fact]
        public async Task APanelAnsweringAnErrorOrNotAtAllIsNotOnline()
        {
            var (listener, port, serving) = Serve(1, context =>
            {
                // One 503 answer serves the first IsOnline call; the second finds the listener
                // stopped and gets no answer at all.
                context.Response.StatusCode = 503;
                context.Response.Close();
            });

            var webService = new WebServiceFactory().Create("127.0.0.1", port, null);
            Assert.False(webService.IsOnline());
            await serving;
            listener.Stop();
            Assert.False(webService.IsOnline());
        }

        [Fact]
        public async Task DiscoveryFindsEachPanelOnceOverLoopback()
        {
            var responder = new UdpClient { ExclusiveAddressUse = false };
            // ReuseAddress lets the responder share the discovery port with any other socket
            // already bound to it.
            responder.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            responder.Client.Bind(new IPEndPoint(IPAddress.Any, DiscoveryService.DiscoveryPort));
            var answering = Task.Run(async () =>
            {
                var query = await responder.ReceiveAsync();
                Assert.Equal("SELVEVIK DISCOVER", Encoding.UTF8.GetString(query.Buffer));
                var answer = Encoding.UTF8.GetBytes("{\"address\":\"127.0.0.1\",\"mac\":\"02-00-00-00-00-0B\",\"name\":\"Panel 1\",\"role\":\"Master\",\"api\":\"3.0.0\",\"revision\":\"3.0.0\"}");
                await responder.SendAsync(answer, answer.Length, query.RemoteEndPoint);
                // The same answer is sent twice so that discovery must report the panel only once.
                await responder.SendAsync(answer, answer.Length, query.RemoteEndPoint);
            });

            // The first loopback interface is used, and its Id tells the discovery service where
            // to send the query.
            var loopback = NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
            var discovery = new DiscoveryService(loopback.Id);
            var panels = new List<DiscoverPanel>();
            discovery.DiscoveredPanel += (s, e) => panels.Add(e.Panel);
            await discovery.Discover();
            await answering;
            responder.Close();

            // Filtering by MAC ignores any other panel that answers, while still requiring the
            // duplicated answer to appear once.
            var panel = Assert.Single(panels, p => p.Mac.Equals(PhysicalAddress.Parse("02000000000B")));
            Assert.Equal(new[] { "127.0.0.1", "Panel 1", "Master" }, new[] { panel.Address, panel.Name, panel.Role });
            Assert.Equal(new Version(3, 0, 0), panel.Revision);
            Assert.Equal(new Version(3, 0, 0), panel.Api);
        }

        /// <summary>
        /// Answers the given number of requests on a free loopback port.
        /// </summary>
        private static (HttpListener listener, int port, Task serving) Serve(int count, Action<HttpListenerContext> answer)
        {
            // Binding port 0 lets the system pick a free port; the probe is stopped so the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var serving = Task.Run(async () =>
            {
                for (var i = 0; i < count; i++)
                {
                    // Requests are answered one after another, so the count limits how many the
                    // task waits for before it completes.
                    answer(await listener.GetContextAsync());
                }
            });
            return (listener, port, serving);
        }
    }
}
