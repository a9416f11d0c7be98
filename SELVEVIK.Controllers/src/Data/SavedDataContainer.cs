/*
 * Groups the project's media, network, wall, offset and render data so two moments of the project
 * can be compared. The operators and Equals compare each part with its own Equals. A null part
 * equals only another null part.
 */
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Data
{
    /// <summary>
    /// The project data at one moment; two containers are equal when all their data is equal.
    /// </summary>
    public class SavedDataContainer
    {
        public MediaData MediaData { get; set; }

        public NetworkData NetworkData { get; set; }

        public WallData WallData { get; set; }

        public WallOffsetData WallOffsetData { get; set; }

        public RenderSettings RenderSettings { get; set; }

        public static bool operator ==(SavedDataContainer a, SavedDataContainer b)
        {
            // The static object.Equals returns true for two nulls and false when only one side is
            // null, and otherwise calls the override below.
            return Equals(a, b);
        }

        public static bool operator !=(SavedDataContainer a, SavedDataContainer b)
        {
            return !Equals(a, b);
        }

        public override bool Equals(object obj)
        {
            var other = obj as SavedDataContainer;
            // ReferenceEquals skips the overloaded operators above, which call back into Equals.
            return !ReferenceEquals(other, null) && Equals(MediaData, other.MediaData) && Equals(NetworkData, other.NetworkData) &&
                   Equals(WallData, other.WallData) && Equals(WallOffsetData, other.WallOffsetData) && Equals(RenderSettings, other.RenderSettings);
        }

        public override int GetHashCode()
        {
            // Constant for every instance, so it stays consistent with Equals even though the
            // compared data can change.
            return 0;
        }
    }
}
