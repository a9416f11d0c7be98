/*
 * Patch body that sends the display rotation as an integer under rotation.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class ConfigDisplayRotationPatchContract
    {
        [JsonProperty("rotation")]
        public int Rotation { get; set; }
    }
}
