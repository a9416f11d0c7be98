/*
 * Controls preview playback. It plays, pauses and stops, steps to the next or previous playlist,
 * and seeks to a PlaylistItem, with an event for each state change. It also sets or auto-sizes the
 * wall offset and switches preview mode on or off. IPreviewControllerData combines the memento and
 * controller data contracts and holds the WallOffsetData the preview uses.
 */
using System;
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Memento;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Preview
{
    public interface IPreviewController : IDisposable
    {
        event EventHandler<StartPlayingPreviewEventArgs> StartPlayingPreview;
        event EventHandler StopPlayingPreview;
        event EventHandler PausePlayingPreview;
        event EventHandler ContinuePlayingPreview;
        event EventHandler<PreviewModeChangedEventArgs> PreviewModeChanged;

        void PlayPreview();
        void StopPreview();
        void PausePreview();
        void PlayNextPlaylist();
        void PlayPreviousPlaylist();
        void SetWallOffset(WallOffset wallOffset);
        event EventHandler<WallOffsetChangedEventArgs> WallOffsetChanged;
        void FinishedPlayingPlaylist();
        void SetPreviewMode(PreviewMode mode);
        void AutoSizeVirtualFrame(WallOffset wallOffset);
        void SeekToPlaylistItem(PlaylistItem playlistItem);
        event EventHandler<StartPlayingPlaylistItemEventArgs> StartPlayingPlaylistItem;
    }

    /// <summary>
    /// Argument type of SetPreviewMode.
    /// </summary>
    public enum PreviewMode
    {
        Enabled,
        Disabled
    }

    /// <summary>
    /// WallOffsetData can be replaced as a whole through ImportWallOffsetData or changed one offset
    /// at a time through UpdateOrAddWallOffset and RemoveUnusedWallOffsets.
    /// </summary>
    public interface IPreviewControllerData : IMementoControllerData, IControllerData
    {
        WallOffsetData WallOffsetData { get; }
        void ImportWallOffsetData(WallOffsetData wallOffsetData);

        void UpdateOrAddWallOffset(WallOffset wallOffset);
        void RemoveUnusedWallOffsets();
        void PreviewNewSelection();
    }
}
