/*
 * Request body for the login call, serialized by Newtonsoft.Json with the lowercase keys username
 * and password.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class AuthLoginPostContract
    {
        [JsonProperty("username")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
