/*
 * Stores one token per MAC address in a lazily created shared instance.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Collections;

namespace SELVEVIK.Services.Web
{
    public class AuthService
    {
        private readonly Hashtable tokens;
        private static AuthService instance;

        /// <summary>
        /// Created on first read, then reused.
        /// </summary>
        public static AuthService Instance => instance ?? (instance = new AuthService());

        public readonly NetworkCredential DefaultCredential = new NetworkCredential("<USERNAME>", "<PASSWORD>");

        public AuthService()
        {
            tokens = new Hashtable();
        }

        public void AddToken(PhysicalAddress mac, string token)
        {
            // Indexer assignment overwrites an earlier token for the same address.
            tokens[mac] = token;
        }

        public string GetToken(PhysicalAddress mac)
        {
            // Returns null for an address with no token.
            return tokens[mac] as string;
        }
    }
}
