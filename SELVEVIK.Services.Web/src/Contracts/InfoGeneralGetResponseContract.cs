/*
 * General device information: mode, role, name and state strings, a streaming flag, and the name
 * of the current album, each nested object under its own key.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class InfoGeneralGetResponseContract
    {
        [JsonProperty("mode")]
        public string Mode { get; set; }

        [JsonProperty("role")]
        public string Role { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// StatusService counts only the exact, case-sensitive value Identify as the identifying
        /// state.
        /// </summary>
        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("streaming")]
        public StreamingContract Streaming { get; set; }

        [JsonProperty("album")]
        public AlbumContract Album { get; set; }

        public class StreamingContract
        {
            [JsonProperty("enabled")]
            public bool Enabled { get; set; }
        }

        /// <summary>
        /// StatusService reads Album.Name as the content that is currently playing.
        /// </summary>
        public class AlbumContract
        {
            [JsonProperty("name")]
            public string Name { get; set; }
        }
    }
}
