using System;
using System.Collections.Generic;
using System.Linq;
using SELVEVIK.Common;

namespace SELVEVIK.Models
{
    /// <summary>
    /// Equality covers Id, Name and the item sequence, but not TotalDuration.
    /// </summary>
    public class Playlist : ICloneable
    {
        private int id;

        /// <summary>
        ///     Gets or sets the ID.
        /// </summary>
        public int Id
        {
            get { return id; }
            set
            {
                id = value;
                // If no name has been set yet, apply the default naming scheme.
                if (string.IsNullOrEmpty(Name))
                {
                    // Assigning an empty string makes the Name setter build the default name from
                    // the current Id.
                    Name = string.Empty;
                }
            }
        }

        private string name;

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                // An empty string yields a default such as "Playlist 07" for Id 7; null is stored
                // as is.
                name = value == string.Empty ? string.Format("Playlist {0:00}", Id) : value;
            }
        }

        /// <summary>
        ///     Gets or sets the items.
        /// </summary>
        /// <value>The items.</value>
        public List<PlaylistItem> Items { get; set; }

        /// <summary>
        ///     Gets or sets the total duration. Must be updated when the playlist has been expanded.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public TimeSpan TotalDuration { get; set; }

        /// <summary>
        /// Leaves Items null; the public constructor and Update are what fill it.
        /// </summary>
        private Playlist()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="Playlist" /> class.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <exception cref="System.ArgumentException">ID can not be lower than zero.</exception>
        public Playlist(int id) : this()
        {
            if (id < 0)
            {
                throw new ArgumentException("ID can not be lower than zero.", "id");
            }

            // Id is set before Name, so the default name uses the given id rather than zero.
            Id = id;
            Items = new List<PlaylistItem>();
            Name = string.Empty;
        }

        /// <summary>
        ///     Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///     <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == typeof(Playlist) && Equals((Playlist)obj);
        }

        /// <summary>
        ///     Check Playlist equality
        /// </summary>
        /// <param name="other">
        ///     The <see cref="Playlist" /> to compare with the current <see cref="Playlist" />.
        /// </param>
        public bool Equals(Playlist other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            bool equal = true;
            equal &= other.Id == Id;
            equal &= EnumerableExtensions.SequenceEqual(Items, other.Items);
            equal &= Name == other.Name;
            return equal;
        }

        /// <summary>
        ///     Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        ///     A hash code for the current <see cref="System.Object" />.
        /// </returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // Name is not part of the hash; Items contributes its count.
                return (Id * 397) ^ (Items != null ? Items.Count : 0);
            }
        }

        /// <summary>
        ///     Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        ///     A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            var other = new Playlist();
            Update(this, other);
            return other;
        }

        public static void Update(Playlist source, Playlist destination)
        {
            destination.Id = source.Id;
            destination.Name = source.Name;
            // The total is carried over as is and not recomputed, so the copy keeps whatever was
            // last calculated for the source.
            destination.TotalDuration = source.TotalDuration;
            destination.Items = source.Items.Clone();
        }

        /// <summary>
        ///     Expands the playlist by unrolling the repetitions of each item.
        /// </summary>
        public static Playlist Expand(Playlist playlist)
        {
            if (playlist == null)
            {
                return null;
            }

            // The new playlist keeps the source Id, and items with a count of one or less are
            // shared with the source, not copied.
            var expandedPlaylist = new Playlist(playlist.Id);

            // Unroll repetitions
            foreach (var playlistItem in playlist.Items)
            {
                if (playlistItem.RepetitionCount <= 1)
                {
                    expandedPlaylist.Items.Add(playlistItem);
                    continue;
                }

                for (int i = 0; i < playlistItem.RepetitionCount; i++)
                {
                    // Repeated items are cloned so the fade changes below leave the source item
                    // untouched.
                    var playlistItemCopy = (PlaylistItem)playlistItem.Clone();
                    playlistItemCopy.RepetitionCount = 1;

                    // Give the item a unique id
                    playlistItemCopy.Id += i;

                    // First item doesn't have a fade out.
                    if (i == 0)
                    {
                        playlistItemCopy.FadingBlockRight.Type = FadeType.None;
                    }
                    // Last item doesn't have a fade in.
                    else if (i == playlistItem.RepetitionCount - 1)
                    {
                        playlistItemCopy.FadingBlockLeft.Type = FadeType.None;
                    }
                    else
                    {
                        playlistItemCopy.FadingBlockRight.Type = playlistItemCopy.FadingBlockLeft.Type = FadeType.None;
                    }
                    expandedPlaylist.Items.Add(playlistItemCopy);
                }
            }

            UpdateCumulativeDurations(expandedPlaylist);

            return expandedPlaylist;
        }

        /// <summary>
        ///     Updates the cumulative durations of the items in a playlist.
        /// </summary>
        /// <param name="playlist">The playlist.</param>
        public static void UpdateCumulativeDurations(Playlist playlist)
        {
            if (playlist == null)
            {
                return;
            }

            TimeSpan cumulativeDuration = TimeSpan.Zero;

            foreach (PlaylistItem playlistItem in playlist.Items)
            {
                // Multiplying by RepetitionCount lets this also run on playlists that are not
                // expanded. An item with a count of zero adds nothing.
                cumulativeDuration += TimeSpan.FromTicks(playlistItem.InventoryItem.Duration.Ticks * playlistItem.RepetitionCount);

                // A left cross-fade overlaps the previous item, so it is taken off before this
                // item's end time is stored. Example: 10 s and 8 s items with a 2 s cross-fade
                // between them give end times of 10 s and 16 s.
                if (playlistItem.FadingBlockLeft.Type == FadeType.CrossFade)
                {
                    cumulativeDuration -= TimeSpan.FromSeconds(playlistItem.FadingBlockLeft.Duration.TotalSeconds);
                }

                playlistItem.CumulativeDuration = cumulativeDuration;

                // A right cross-fade is taken off only after storing, so it shortens the start of
                // the next item and leaves this item's end time unchanged.
                if (playlistItem.FadingBlockRight.Type == FadeType.CrossFade)
                {
                    cumulativeDuration -= TimeSpan.FromSeconds(playlistItem.FadingBlockRight.Duration.TotalSeconds);
                }
            }

            playlist.TotalDuration = cumulativeDuration;
        }

        public bool IsExpanded()
        {
            // An empty playlist counts as expanded.
            return Items.Where(playlistItem => playlistItem.RepetitionCount > 1).Count() == 0;
        }

        public void SeekInExpandedPlaylist(TimeSpan point, out PlaylistItem seekedPlaylistItem, out TimeSpan seekedTimeSpan)
        {
            seekedPlaylistItem = null;
            seekedTimeSpan = TimeSpan.Zero;

            // Determine item and position.
            // Find the first playlist item whose cumulative duration exceeds the point.
            if (!IsExpanded())
            {
                return;
            }

            // The comparison is strict, so a point exactly at an item's end belongs to the next
            // item. A point at or past the total duration finds no item.
            seekedPlaylistItem = Items.FirstOrDefault(playlistItem => point.TotalMilliseconds < playlistItem.CumulativeDuration.TotalMilliseconds);

            if (seekedPlaylistItem == null)
            {
                return;
            }

            // Converts the global point into a position inside the item. Example: a 10 s item
            // ending at 16 s with a point of 12 s gives 6 s.
            seekedTimeSpan = seekedPlaylistItem.InventoryItem.Duration - (seekedPlaylistItem.CumulativeDuration - point);

            seekedPlaylistItem = GetPlaylistItemWithPosition(seekedPlaylistItem, ref seekedTimeSpan);
        }

        /// <summary>
        /// Moves a position that lies inside a fade onto the item and time where the content plays
        /// at full level, stepping one second back past cross-fades.
        /// </summary>
        private PlaylistItem GetPlaylistItemWithPosition(PlaylistItem playlistItem, ref TimeSpan playlistItemPosition)
        {
            PlaylistItem seekedPlaylistItem = playlistItem;
            // The lookup is by Id, so duplicate ids resolve to the first match.
            int playlistItemPlaylistSequence = Items.FindIndex(p => p.Id == seekedPlaylistItem.Id);

            FadingBlock usedFadingBlock = playlistItem.FadingBlockLeft;

            if (usedFadingBlock.Type == FadeType.FadeIn && playlistItemPosition < usedFadingBlock.Duration)
            {
                playlistItemPosition = TimeSpan.Zero;
            }

            PlaylistItem prevPlaylistItem = null;

            int prevPlaylistItemSequence = playlistItemPlaylistSequence - 1;

            if (prevPlaylistItemSequence >= 0)
            {
                prevPlaylistItem = Items[prevPlaylistItemSequence];
            }

            if(prevPlaylistItem != null && prevPlaylistItem.FadingBlockRight.Type == FadeType.CrossFade)
            {
                usedFadingBlock = prevPlaylistItem.FadingBlockRight;
            }

            if (usedFadingBlock.Type == FadeType.CrossFade && playlistItemPosition < usedFadingBlock.Duration)
            {
                if (prevPlaylistItem == null)
                {
                    playlistItemPosition = TimeSpan.Zero;
                }
                else
                {
                    playlistItemPosition = prevPlaylistItem.InventoryItem.Duration - TimeSpan.FromSeconds(1);
                    // Recurses into the previous item at one second before its end; that item's
                    // own fade rules then apply again, and its result is final.
                    return GetPlaylistItemWithPosition(prevPlaylistItem, ref playlistItemPosition);
                }
            }

            int nextPlaylistItemSequence = playlistItemPlaylistSequence + 1;
            PlaylistItem nextPlaylistItem = null;

            if (nextPlaylistItemSequence < Items.Count)
            {
                nextPlaylistItem = Items[nextPlaylistItemSequence];
            }

            usedFadingBlock = playlistItem.FadingBlockRight;

            if(nextPlaylistItem != null && nextPlaylistItem.FadingBlockLeft.Type == FadeType.CrossFade)
            {
                usedFadingBlock = nextPlaylistItem.FadingBlockLeft;
            }

            // Positions inside the closing fade move one second before it starts, and the call is
            // then re-checked through recursion.
            if (usedFadingBlock.Type == FadeType.FadeOut || usedFadingBlock.Type == FadeType.CrossFade)
            {
                TimeSpan peakEndPosition = playlistItem.InventoryItem.Duration - usedFadingBlock.Duration;

                if (playlistItemPosition > peakEndPosition)
                {
                    playlistItemPosition = peakEndPosition - TimeSpan.FromSeconds(1);
                    playlistItem = GetPlaylistItemWithPosition(playlistItem, ref playlistItemPosition);
                }
            }

            return playlistItem;
        }
    }
}
