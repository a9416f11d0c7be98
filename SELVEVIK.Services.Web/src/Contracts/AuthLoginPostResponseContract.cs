/*
 * Response body of the login call: an access token plus the account's name and three permission
 * flags.
 */
using Newtonsoft.Json;

namespace SELVEVIK.Services.Web.Contracts
{
    public class AuthLoginPostResponseContract
    {
        /// <summary>
        /// The nested account properties have no JsonProperty, so Newtonsoft.Json matches their
        /// keys by property name, ignoring case when reading.
        /// </summary>
        public class AccountContract
        {
            public class CanContract
            {
                public bool ControlPlayer { get; set; }
                public bool ManageContent { get; set; }
                public bool ChangeSettings { get; set; }
            }

            public string Name { get; set; }
            public CanContract Can { get; set; }
        }
        
        [JsonProperty("accesstoken")]
        public string AccessToken { get; set; }

        [JsonProperty("account")]
        public AccountContract Account { get; set; }
    }
}
