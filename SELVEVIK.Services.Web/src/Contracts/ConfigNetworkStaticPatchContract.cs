/*
 * Patch body for static network settings: it sends the dhcp flag with address, gateway and
 * netmask, and it defines the matching error body.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class ConfigNetworkStaticPatchContract
    {
        [JsonProperty("dhcp")]
        public bool Dhcp { get; set; }

        [JsonProperty("static")]
        public StaticContract Static { get; set; }

        public class StaticContract
        {
            [JsonProperty("address")]
            public string Address { get; set; }

            [JsonProperty("gateway")]
            public string Gateway { get; set; }

            [JsonProperty("netmask")]
            public string Netmask { get; set; }
        }

        /// <summary>
        /// The error object reuses StaticContract, so address, gateway and netmask can each hold
        /// their own string.
        /// </summary>
        public class ErrorResponseContract
        {
            public class ErrorContract
            {
                [JsonProperty("static")]
                public StaticContract Static { get; set; }
            }

            [JsonProperty("error")]
            public ErrorContract Error { get; set; }
        }
    }
}
