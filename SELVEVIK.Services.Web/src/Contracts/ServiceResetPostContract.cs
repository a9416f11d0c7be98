/*
 * Post body for a service reset that names its objective as a string.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class ServiceResetPostContract
    {
        [JsonProperty("objective")]
        public string Objective { get; set; }
    }
}
