using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace SELVEVIK.Services.Web
{
    public static class Extensions
    {
        /// <summary>
        /// PATCH counterpart of the PostAsync/PutAsync formatter overloads of System.Net.Http.Formatting.
        /// </summary>
        public static Task<HttpResponseMessage> PatchAsync<T>(this HttpClient client, string requestUri, T value, MediaTypeFormatter formatter)
        {
            return client.SendAsync(new HttpRequestMessage(new HttpMethod("PATCH"), requestUri) { Content = new ObjectContent<T>(value, formatter) });
        }

        /// <summary>
        /// Reads a MAC written with ':', '-' or no separators, in either case.
        /// </summary>
        public static PhysicalAddress ToPhysicalAddress(this string address)
        {
            return PhysicalAddress.Parse(address.Replace(':', '-').ToUpperInvariant());
        }
    }
}
