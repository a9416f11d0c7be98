/*
 * Patch body that sends the device role as a string under role.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class ConfigGeneralRolePatchContract
    {
        [JsonProperty("role")]
        public string Role { get; set; }
    }
}
