/*
 * Put body that sets the control mode as a string, with the error body that may come back.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class ControlModePutContract
    {
        [JsonProperty("mode")]
        public string Mode { get; set; }

        /// <summary>
        /// The error object carries a string under mode, the same key as the request field.
        /// </summary>
        public class ErrorResponseContract
        {
            public class ErrorContract
            {
                [JsonProperty("mode")]
                public string Mode { get; set; }
            }

            [JsonProperty("error")]
            public ErrorContract Error { get; set; }
        }
    }
}
