/*
 * Patch body that sends the date and time as a string under dateTime.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class ConfigDateTimePatchContract
    {
        [JsonProperty("dateTime")]
        public string DateTime { get; set; }
    }
}
