/*
 * Version information: an integer API version and a free-form firmware version string.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class InfoVersionGetResponseContract
    {
        [JsonProperty("api")]
        public ApiContract Api { get; set; }

        [JsonProperty("firmware")]
        public FirmwareContract Firmware { get; set; }

        public class ApiContract
        {
            [JsonProperty("version")]
            public int Version { get; set; }
        }

        /// <summary>
        /// StatusService parses this string into a three-part version and an official-release flag.
        /// </summary>
        public class FirmwareContract
        {
            [JsonProperty("version")]
            public string Version { get; set; }
        }
    }
}
