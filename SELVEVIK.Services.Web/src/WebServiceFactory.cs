using System.Net.NetworkInformation;

namespace SELVEVIK.Services.Web
{
    /// <summary>
    /// Every overload forwards to the WebService constructor without checking the address, port or
    /// hardware address, so a null or out-of-range value is passed straight through.
    /// </summary>
    public class WebServiceFactory
    {
        /// <summary>
        /// Uses port 80 and the shared AuthService.Instance.
        /// </summary>
        public WebService Create(string address, PhysicalAddress mac)
        {
            // create a new web service
            return new WebService(address, 80, mac, AuthService.Instance);
        }

        /// <summary>
        /// Keeps the shared AuthService.Instance and only overrides the port.
        /// </summary>
        public WebService Create(string address, int port, PhysicalAddress mac)
        {
            // create a new web service
            return new WebService(address, port, mac, AuthService.Instance);
        }

        public WebService Create(string address, int port, PhysicalAddress mac, AuthService authService)
        {
            // create a new web service
            return new WebService(address, port, mac, authService);
        }
    }
}
