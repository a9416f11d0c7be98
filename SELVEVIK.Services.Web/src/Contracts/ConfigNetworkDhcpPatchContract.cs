/*
 * Patch body that carries only the dhcp flag of the network settings.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class ConfigNetworkDhcpPatchContract
    {
        [JsonProperty("dhcp")]
        public bool Dhcp { get; set; }
    }
}
