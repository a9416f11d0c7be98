/*
 * Talks to a device's HTTP JSON API at a fixed host and port. Login posts credentials without a
 * token. If no MAC address was supplied, it reads the network info with the new token to learn the
 * device's MAC. It then stores the token in the shared AuthService under that MAC. Most other
 * calls go through the instance HttpCall overloads, which look that token up by the current MAC
 * and send it as the x-access-token header, so Login normally has to run first. Every request uses
 * a fresh HttpClient, and one core overload turns each response into a parsed body or one of the
 * nested exceptions.
 */
namespace SELVEVIK.Services.Web
{
    using SELVEVIK.Services.Web.Contracts;
    using Newtonsoft.Json;
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.NetworkInformation;
    using System.Threading.Tasks;

    public class WebService
    {
        #region Private Variables

        private readonly string address;

        private readonly int port;

        /// <summary>
        /// Not readonly because Login fills it in when the constructor received null; it is the key
        /// for storing and looking up the access token.
        /// </summary>
        private PhysicalAddress mac;

        /// <summary>
        /// Supplies the default credential and keeps tokens keyed by MAC, so other code holding the
        /// same AuthService can see tokens added here.
        /// </summary>
        private readonly AuthService authService;

        #endregion

        #region Constructors
        /// <summary>
        /// The mac argument may be null, in which case the first Login call discovers it from the
        /// device.
        /// </summary>
        public WebService(string address, int port, PhysicalAddress mac, AuthService authService)
        {
            this.address = address;
            this.port = port;
            this.mac = mac;
            this.authService = authService;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sends a synchronous, unauthenticated GET to the bare host and port and returns true only
        /// for status 200; another success code such as 204 gives false.
        /// </summary>
        public bool IsOnline()
        {
            var endpoint = RequestUri(string.Empty);

            WebRequest request = WebRequest.Create(endpoint);

            try
            {
                // WebRequest throws WebException for protocol errors such as 404 or 500 and for
                // connection failures, so those reach the catch below instead of a status check.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return (response.StatusCode == HttpStatusCode.OK);
                }
            }
            catch (WebException ex)
            {
                // Closing the error response, when there is one, releases its connection.
                // Exceptions other than WebException are not caught and reach the caller.
                ex.Response?.Close();
                return false;
            }
        }

        public async Task<PhysicalAddress> Login()
        {
            return await Login(authService.DefaultCredential.UserName, authService.DefaultCredential.Password);
        }

        /// <summary>
        /// The login request passes useToken false because no token exists yet for this device. On
        /// success the same MAC is returned and kept for all later calls.
        /// </summary>
        public async Task<PhysicalAddress> Login(string username, string password)
        {
            var response = await HttpCall<AuthLoginPostResponseContract>(c => c.PostAsync(RequestUri("/api/auth/login"),
                                                  new AuthLoginPostContract
                                                  {
                                                      UserName = username,
                                                      Password = password
                                                  }, new JsonMediaTypeFormatter()), false);

            if (mac == null)
            {
                // The token goes in explicitly through the static HttpCall overload, because it is
                // not yet stored under any MAC and the instance lookup could not find it.
                var networkInfo = await GetInfoNetwork(response.AccessToken);
                mac = networkInfo.Mac.Address.ToPhysicalAddress();
            }

            // From here on the instance HttpCall overloads read this token back through
            // GetToken(mac).
            this.authService.AddToken(mac, response.AccessToken);
            return mac;
        }

        public async Task<InfoGeneralGetResponseContract> GetInfoGeneral()
        {
            return await HttpCall<InfoGeneralGetResponseContract>(c => c.GetAsync(RequestUri("/api/info/general")));
        }

        public async Task<InfoVersionGetResponseContract> GetInfoVersion()
        {
            return await HttpCall<InfoVersionGetResponseContract>(c => c.GetAsync(RequestUri("/api/info/version")));
        }

        public async Task<InfoDisplayGetResponseContract> GetInfoDisplay()
        {
            return await HttpCall<InfoDisplayGetResponseContract>(c => c.GetAsync(RequestUri("/api/info/display")));
        }

        public async Task<InfoRemoteGetResponseContract> GetInfoRemote()
        {
            return await HttpCall<InfoRemoteGetResponseContract>(c => c.GetAsync(RequestUri("/api/info/remote")));
        }

        public async Task<InfoNetworkGetResponseContract> GetInfoNetwork(string accessToken)
        {
            return await HttpCall<InfoNetworkGetResponseContract>(c => c.GetAsync(RequestUri("/api/info/network")), accessToken);
        }

        public async Task<InfoServiceGetResponseContract> GetInfoService()
        {
            return await HttpCall<InfoServiceGetResponseContract>(c => c.GetAsync(RequestUri("/api/info/service")));
        }

        public async Task<ConfigNetworkGetResponseContract> GetConfigNetwork()
        {
            return await HttpCall<ConfigNetworkGetResponseContract>(c => c.GetAsync(RequestUri("/api/config/network")));
        }

        public async Task<ContentAlbumsGetResponseContract> GetContentAlbums()
        {
            return await HttpCall<ContentAlbumsGetResponseContract>(c => c.GetAsync(RequestUri("/api/content/albums")));
        }

        /// <summary>
        /// Sends a PUT with an empty JSON body; any success response body is read as EmptyContract
        /// and dropped.
        /// </summary>
        public async Task Identify()
        {
            await HttpCall<EmptyContract>(c => c.PutAsync(RequestUri("/api/control/identify"), new EmptyContract(), new JsonMediaTypeFormatter()));
        }

        public async Task Reboot()
        {
            await HttpCall<EmptyContract>(c => c.PostAsync(RequestUri("/api/service/reset"),
                                                  new ServiceResetPostContract
                                                  {
                                                      Objective = "restart"
                                                  }, new JsonMediaTypeFormatter()));
        }

        /// <summary>
        /// Shares the /api/config/general endpoint with PatchName, but a failure here yields an
        /// error typed as EmptyContract rather than a name-specific error contract.
        /// </summary>
        public async Task PatchRole(string role)
        {
            await HttpCall<EmptyContract>(c => c.PatchAsync(RequestUri("/api/config/general"),
                                                  new ConfigGeneralRolePatchContract
                                                  {
                                                      Role = role
                                                  }, new JsonMediaTypeFormatter()));
        }

        /// <summary>
        /// Unlike most setters, a JSON error body here is parsed into
        /// ControlModePutContract.ErrorResponseContract so callers can inspect why the mode was
        /// rejected.
        /// </summary>
        public async Task PutMode(string mode)
        {
            await HttpCall<EmptyContract, ControlModePutContract.ErrorResponseContract>(c => c.PutAsync(RequestUri("/api/control/mode"),
                                                                                     new ControlModePutContract
                                                                                     {
                                                                                         Mode = mode
                                                                                     }, new JsonMediaTypeFormatter()));
        }

        public async Task PatchDateTimeSynchronization()
        {
            // Clearing the cached time zone data makes DateTime.Now use the machine's current zone
            // even if it changed while the process ran.
            TimeZoneInfo.ClearCachedData();

            // The "K" specifier appends the local offset, so a local time of 14:05:09 at UTC+1 is
            // sent as "...T14:05:09+01:00"; the invariant culture keeps the digits and separators
            // fixed.
            await HttpCall<EmptyContract>(c => c.PatchAsync(RequestUri("/api/config/dateTime"),
                                                  new ConfigDateTimePatchContract
                                                  {
                                                      DateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ssK", System.Globalization.CultureInfo.InvariantCulture)
                                                  }, new JsonMediaTypeFormatter()));
        }

        public async Task PatchRotation(int rotation)
        {
            await HttpCall<EmptyContract>(c => c.PatchAsync(RequestUri("/api/config/display"),
                                                  new ConfigDisplayRotationPatchContract
                                                  {
                                                      Rotation = rotation
                                                  }, new JsonMediaTypeFormatter()));
        }

        public async Task PatchName(string name)
        {
            await HttpCall<EmptyContract, ConfigGeneralNamePatchContract.ErrorResponseContract>(c => c.PatchAsync(RequestUri("/api/config/general"),
                                                                                                           new ConfigGeneralNamePatchContract
                                                                                                           {
                                                                                                               Name = name
                                                                                                           }, new JsonMediaTypeFormatter()));
        }

        public async Task PatchDhcp(bool dhcp)
        {
            await HttpCall<EmptyContract>(c => c.PatchAsync(RequestUri("/api/config/network"),
                                                  new ConfigNetworkDhcpPatchContract
                                                  {
                                                      Dhcp = dhcp
                                                  }, new JsonMediaTypeFormatter()));
        }

        /// <summary>
        /// Always sends Dhcp false together with the static settings, so one PATCH turns DHCP off
        /// and applies the address, netmask and gateway.
        /// </summary>
        public async Task PatchNetwork(string ip, string subnet, string gateway)
        {
            await HttpCall<EmptyContract, ConfigNetworkStaticPatchContract.ErrorResponseContract>(c => c.PatchAsync(RequestUri("/api/config/network"),
                                                                                                           new ConfigNetworkStaticPatchContract
                                                                                                           {
                                                                                                               Dhcp = false,
                                                                                                               Static = new ConfigNetworkStaticPatchContract.StaticContract
                                                                                                               {
                                                                                                                   Address = ip,
                                                                                                                   Netmask = subnet,
                                                                                                                   Gateway = gateway
                                                                                                               }
                                                                                                           }, new JsonMediaTypeFormatter()));
        }
        #endregion

        #region Exceptions
        /// <summary>
        /// Thrown for a failed request whose body is JSON; Error holds that body deserialized as
        /// the TError chosen by the calling method, which is EmptyContract for most calls.
        /// </summary>
        public class HttpRequestException<T> : Exception
        {
            public HttpStatusCode StatusCode { get; set; }

            public string ReasonPhrase { get; set; }

            public T Error { get; set; }
        }

        /// <summary>
        /// Thrown for 401 and 403 responses, for example when no valid token was stored for the
        /// current MAC.
        /// </summary>
        public class HttpUnauthorizedException : Exception
        { }

        /// <summary>
        /// Thrown for a failed request whose body has no content type or a content type other than
        /// exactly application/json.
        /// </summary>
        public class HttpUnsupportedException : Exception
        { }
        #endregion

        #region Private Methods
        /// <summary>
        /// Shortcut for calls whose error body has no specific contract, so failures carry an
        /// EmptyContract.
        /// </summary>
        private async Task<T> HttpCall<T>(Func<HttpClient, Task<HttpResponseMessage>> action, bool useToken = true)
        {
            return await HttpCall<T, EmptyContract>(action, useToken);
        }

        private async Task<T> HttpCall<T, TError>(Func<HttpClient, Task<HttpResponseMessage>> action, bool useToken = true)
        {
            // A new HttpClient is created per call and disposed once the response has been read,
            // so no headers or state carry over between requests.
            using (var client = new HttpClient())
            {
                if (useToken)
                {
                    // The token is looked up by the mac field at call time, so it reflects
                    // whatever the latest Login stored.
                    client.DefaultRequestHeaders.Add("x-access-token", authService.GetToken(this.mac));
                }

                return await HttpCall<T, TError>(client, action);
            }
        }

        private static async Task<T> HttpCall<T>(Func<HttpClient, Task<HttpResponseMessage>> action, string accessToken)
        {
            return await HttpCall<T, EmptyContract>(action, accessToken);
        }

        /// <summary>
        /// Static because it takes the token as an argument and needs no instance state; Login uses
        /// it before the token and MAC are stored.
        /// </summary>
        private static async Task<T> HttpCall<T, TError>(Func<HttpClient, Task<HttpResponseMessage>> action, string accessToken)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("x-access-token", accessToken);

                return await HttpCall<T, TError>(client, action);
            }
        }
        /// <summary>
        /// Decides the outcome of every request. A success status returns the parsed body, 401 and
        /// 403 raise HttpUnauthorizedException, a non-JSON failure raises HttpUnsupportedException,
        /// and any other failure raises HttpRequestException with the parsed error.
        /// </summary>
        private static async Task<T> HttpCall<T, TError>(HttpClient client, Func<HttpClient, Task<HttpResponseMessage>> action)
        {
            using (var response = await action(client))
            {
                // Any 2xx status counts as success, and the body is deserialized as T through the
                // formatting extensions.
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<T>();
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized ||
                    response.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new HttpUnauthorizedException();
                }

                // The media type is compared as an exact string, so a 500 with text/html, or one
                // with application/problem+json, ends here instead of being parsed.
                if (response.Content.Headers.ContentType == null ||
                    response.Content.Headers.ContentType.MediaType != "application/json")
                {
                    throw new HttpUnsupportedException();
                }

                // Reached only for failed, non-auth responses that declare application/json; if
                // that body cannot be read as TError, the exception from ReadAsAsync surfaces
                // instead of this one.
                throw new HttpRequestException<TError>
                {
                    StatusCode = response.StatusCode,
                    ReasonPhrase = response.ReasonPhrase,
                    Error = await response.Content.ReadAsAsync<TError>()
                };
            }
        }

        private string RequestUri(string request)
        {
            return string.Format("http://{0}:{1}{2}", address, port, request);
        }
        #endregion
    }
}
