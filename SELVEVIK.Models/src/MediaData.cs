/*
 * Holds the media inventory, the playlists and a selected playlist, with cloning and value
 * equality. Clone builds fresh lists from each element's own Clone. Equals compares inventory and
 * playlists as sequences, then compares the selection. GetHashCode mixes only the list sizes and
 * the selection's hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVEVIK.Common;

namespace SELVEVIK.Models
{
    public class MediaData : ICloneable
    {
        public List<InventoryItem> Inventory { get; set; }
        public List<Playlist> Playlists { get; set; }
        public Playlist SelectedPlaylist { get; set; }

        public MediaData()
        {
            Inventory = new List<InventoryItem>();
            Playlists = new List<Playlist>();
        }

        public int NonEmptyPlaylistCount
        {
            get
            {
                // Counts only playlists whose Items list is non-empty, so playlists holding 0, 2
                // and 5 items give 2.
                return Playlists.Where(playlist => playlist.Items.Count > 0).Count();
            }
        }

        #region ICloneable

        public object Clone()
        {
            var newMediaData = new MediaData
            {
                Playlists = new List<Playlist>(),
                Inventory = new List<InventoryItem>(),
            };

            foreach (var playlist in Playlists)
            {
                newMediaData.Playlists.Add((Playlist)playlist.Clone());
            }

            foreach (var item in Inventory)
            {
                newMediaData.Inventory.Add((InventoryItem)item.Clone());
            }

            // A null selection stays null in the clone. Otherwise the selection is cloned on its
            // own rather than looked up among the cloned Playlists, so it need not be the same
            // object as any entry there.
            if (SelectedPlaylist != null)
            {
                newMediaData.SelectedPlaylist = (Playlist)SelectedPlaylist.Clone();
            }

            return newMediaData;
        }
        #endregion

        #region equality comparer

        public override bool Equals(object obj)
        {
            // A null obj fails the is test, so Equals(null) returns false here.
            if (!(obj is MediaData))
                return false;

            return Equals((MediaData) obj);
        }

        public bool Equals(MediaData other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;

            // The &= steps run all three comparisons even after one fails, and the result is true
            // only when every part matched.
            var equal = true;

            equal &= EnumerableExtensions.SequenceEqual(Inventory, other.Inventory);
            equal &= EnumerableExtensions.SequenceEqual(Playlists, other.Playlists);
            // The static object.Equals treats two null selections as equal.
            equal &= Equals(other.SelectedPlaylist, SelectedPlaylist);

            return equal;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes the list counts, not the list references, so instances equal by Equals
                // give equal hash codes.
                var hashCode = (Inventory != null ? Inventory.Count : 0);
                // For example, 2 inventory items, 3 playlists and no selection give 2*397 = 794,
                // then 794 ^ 3 = 793, then 793*397 ^ 0 = 314821; unchecked lets larger products
                // wrap instead of throwing.
                hashCode = (hashCode * 397) ^ (Playlists != null ? Playlists.Count : 0);
                hashCode = (hashCode * 397) ^ (SelectedPlaylist != null ? SelectedPlaylist.GetHashCode() : 0);
                return hashCode;
            }
        }
        #endregion
    }
}
