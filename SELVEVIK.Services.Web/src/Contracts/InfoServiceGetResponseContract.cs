/*
 * Service information response that carries the driverBox.hasFactoryData flag, which StatusService
 * copies into HasFactoryData.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class InfoServiceGetResponseContract
    {
        [JsonProperty("driverBox")]
        public DriverBoxContract DriverBox { get; set; }

        public class DriverBoxContract
        {
            [JsonProperty("hasFactoryData")]
            public bool HasFactoryData { get; set; }
        }
    }
}
