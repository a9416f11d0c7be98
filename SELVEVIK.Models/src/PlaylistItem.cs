/*
 * Pairs an inventory item with a repetition count and a fade block on each side. The item keeps
 * its own copy of the inventory item's Location. Clone gives the copy its own inventory item and
 * fade blocks. Equality compares all stored fields by value, while the hash uses only Id.
 */
using System;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace SELVEVIK.Models
{
    /// <summary>
    /// One entry of a playlist: an inventory item with its repetitions and its fades on both sides.
    /// </summary>
    public class PlaylistItem : ICloneable
    {
        public PlaylistItem()
        {
            Id = Guid.NewGuid().ToString();
            RepetitionCount = 1;
            // Both sides start with a block rather than null because HasAdjacentFadingBlocks and
            // Clone dereference them without checks.
            FadingBlockLeft = new FadingBlock();
            FadingBlockRight = new FadingBlock();
        }

        public PlaylistItem(InventoryItem inventoryItem) : this()
        {
            InventoryItem = inventoryItem;
            // Copied once: a later change to the inventory item's Location does not reach this
            // field. A null inventoryItem throws here.
            Location = inventoryItem.Location;
        }

        public string Id { get; set; }

        public string Location { get; set; }

        public InventoryItem InventoryItem { get; set; }

        public int RepetitionCount { get; set; }

        public FadingBlock FadingBlockLeft { get; set; }

        public FadingBlock FadingBlockRight { get; set; }

        /// <summary>
        /// The end time of this item in its playlist, set by UpdateCumulativeDurations.
        /// </summary>
        [XmlIgnore]
        public TimeSpan CumulativeDuration { get; set; }

        [XmlIgnore]
        public BitmapSource Thumbnail
        {
            get { return InventoryItem != null ? InventoryItem.Thumbnail : null; }
        }

        /// <summary>
        /// True when the item has a fade of its own on either side.
        /// </summary>
        public bool HasAdjacentFadingBlocks
        {
            get { return FadingBlockLeft.Type != FadeType.None || FadingBlockRight.Type != FadeType.None; }
        }

        public object Clone()
        {
            // Id is copied too, so the clone equals the original and has the same hash until
            // something changes.
            var other = (PlaylistItem)MemberwiseClone();
            other.InventoryItem = InventoryItem != null ? (InventoryItem)InventoryItem.Clone() : null;
            other.FadingBlockLeft = (FadingBlock)FadingBlockLeft.Clone();
            other.FadingBlockRight = (FadingBlock)FadingBlockRight.Clone();
            return other;
        }

        public override bool Equals(object obj)
        {
            var other = obj as PlaylistItem;
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // The InventoryItem overload of == compares by value and treats two nulls as equal.
            return other.Id == Id && other.Location == Location && other.RepetitionCount == RepetitionCount && other.InventoryItem == InventoryItem
                   && Equals(other.FadingBlockLeft, FadingBlockLeft) && Equals(other.FadingBlockRight, FadingBlockRight);
        }

        public override int GetHashCode()
        {
            // Using only Id keeps equal items' hashes equal, since equality requires the same Id.
            return Id != null ? Id.GetHashCode() : 0;
        }
    }
}
