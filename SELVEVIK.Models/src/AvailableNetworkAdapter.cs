namespace SELVEVIK.Models
{
    /// <summary>
    /// A network adapter of this computer that panels can be discovered on.
    /// </summary>
    public class AvailableNetworkAdapter
    {
        /// <summary>
        /// The adapter's NetworkInterface.Id.
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
        public string Mask { get; set; }

        /// <summary>
        /// The text the adapter list shows.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} ({1})", Name, Address);
        }
    }
}
