/*
 * Patch body that sends a new device name under name, with the error body that may come back.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class ConfigGeneralNamePatchContract
    {
        /// <summary>
        /// The error object holds a string under name, the same key as the request field.
        /// </summary>
        public class ErrorResponseContract
        {
            public class ErrorContract
            {
                [JsonProperty("name")]
                public string Name { get; set; }
            }

            [JsonProperty("error")]
            public ErrorContract Error { get; set; }
        }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
