/*
 * Remote information response that holds only the usb.present flag; StatusService maps it to
 * HasRemote.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class InfoRemoteGetResponseContract
    {
        [JsonProperty("usb")]
        public UsbContract Usb { get; set; }
        
        public class UsbContract
        {
            [JsonProperty("present")]
            public bool Present { get; set; }
        }
    }
}
