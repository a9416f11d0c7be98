/*
 * Handles the playlist view's code-behind. It auto-scrolls Scroller while something is dragged
 * near either edge of Playlist, and it turns mouse-wheel movement into horizontal scrolling.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELVEVIK.Controls.UserControls.ContentManagement.Playlists
{
  public partial class PlaylistView : UserControl
  {
    public PlaylistView()
    {
      InitializeComponent();
    }

    private void OnDraggingOver(object sender, System.Windows.DragEventArgs e)
    {
      double dragLeftPosition = e.GetPosition(Playlist).X;
      if (dragLeftPosition < 25 && Scroller.HorizontalOffset > 0)
      {
        // The distance from the edge is counted in 5 px steps, and the step gets larger closer to
        // the edge. For example, X=12 gives (int)2.4=2 and (25-10)*2=30 px, while X=3 gives 50 px
        // on each DragOver event.
        var distanceFraction = dragLeftPosition / 5;
        var distanceMultiplier = (25 - ((int)distanceFraction * 5)) * 2;
        Scroller.ScrollToHorizontalOffset(Scroller.HorizontalOffset - Math.Abs(distanceMultiplier));
        // Returning here lets the left edge win, so each event scrolls in only one direction.
        return;
      }

      double dragRightPosition = Playlist.ActualWidth - e.GetPosition(Playlist).X;
      if (dragRightPosition < 25 && Scroller.HorizontalOffset < Scroller.ScrollableWidth)
      {
        var distanceFraction = dragRightPosition / 5;
        var distanceMultiplier = (25 - ((int)distanceFraction * 5)) * 2;
        Scroller.ScrollToHorizontalOffset(Scroller.HorizontalOffset + Math.Abs(distanceMultiplier));
      }
    }

    private void OnPlaylistScroll(object sender, MouseWheelEventArgs e)
    {
      // A positive Delta, which comes from the wheel turned forward, is added to the offset and so
      // scrolls right.
      Scroller.ScrollToHorizontalOffset(Scroller.HorizontalOffset + e.Delta);
    }
  }
}
