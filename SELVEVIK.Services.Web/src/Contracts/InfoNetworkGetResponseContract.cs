/*
 * Network information response that holds only the MAC address, as a string under mac.address.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class InfoNetworkGetResponseContract
    {
        [JsonProperty("mac")]
        public MacContract Mac { get; set; }

        public class MacContract
        {
            [JsonProperty("address")]
            public string Address { get; set; }
        }
    }
}
