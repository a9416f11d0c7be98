/*
 * Display information read from the device: the driver box width and height as doubles, and an
 * integer rotation.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class InfoDisplayGetResponseContract
    {
        [JsonProperty("driverBox")]
        public DimensionContract DriverBox { get; set; }

        [JsonProperty("rotation")]
        public int Rotation { get; set; }

        /// <summary>
        /// The driverBox object may be absent, and StatusService then reports Size.Empty as the
        /// dimension.
        /// </summary>
        public class DimensionContract
        {
            [JsonProperty("width")]
            public double Width { get; set; }

            [JsonProperty("height")]
            public double Height { get; set; }
        }
    }
}
