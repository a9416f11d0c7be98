/*
 * Network settings as read back: the dhcp flag, plus a static block with address, gateway and
 * netmask as strings.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class ConfigNetworkGetResponseContract
    {
        [JsonProperty("dhcp")]
        public bool Dhcp { get; set; }

        [JsonProperty("static")]
        public StaticContract Static { get; set; }

        /// <summary>
        /// Same shape as the static block of the static network patch, but a separate type.
        /// </summary>
        public class StaticContract
        {
            [JsonProperty("address")]
            public string Address { get; set; }

            [JsonProperty("gateway")]
            public string Gateway { get; set; }

            [JsonProperty("netmask")]
            public string Netmask { get; set; }
        }
    }
}
