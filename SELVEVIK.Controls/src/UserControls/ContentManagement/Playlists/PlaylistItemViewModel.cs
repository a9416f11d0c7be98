/*
 * Holds the bindable state of one playlist entry, and each setter raises PropertyChanged only when
 * the value really changes. The view model works with the MainController singleton in both
 * directions. Its commands pass the wrapped PlaylistItem to the controller to seek to it, remove
 * it or ask for fade settings. Its handlers react to two controller events by updating the
 * cumulative duration or by showing a modal fade dialog. Because it subscribes to the singleton's
 * events in the constructor, Dispose must be called to unsubscribe; otherwise the controller's
 * delegates keep the instance alive and still receiving events.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using AutoMapper;
using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Media;
using SELVEVIK.Controls.Windows;
using SELVEVIK.Models;

namespace SELVEVIK.Controls.UserControls.ContentManagement.Playlists
{
  public class PlaylistItemViewModel : INotifyPropertyChanged, IDisposable
  {
    public event PropertyChangedEventHandler PropertyChanged;

    private DelegateCommand removePlaylistItem;
    public DelegateCommand RemovePlaylistItem
    {
      get { return removePlaylistItem; }
      set
      {
        if (removePlaylistItem == value)
        {
          return;
        }

        removePlaylistItem = value;
        OnPropertyChanged("RemovePlaylistItem");
      }
    }

    private DelegateCommand changeFade;
    public DelegateCommand ChangeFade
    {
      get { return changeFade; }
      set
      {
        if (changeFade == value)
        {
          return;
        }

        changeFade = value;
        OnPropertyChanged("ChangeFade");
      }
    }

    private DelegateCommand seek;
    public DelegateCommand Seek
    {
      get { return seek; }
      set
      {
        if (seek == value)
        {
          return;
        }

        seek = value;
        OnPropertyChanged("Seek");
      }
    }

    private DelegateCommand dropLeft;

    public DelegateCommand DropLeft
    {
      get { return dropLeft; }
      set
      {
        if (dropLeft == value)
        {
          return;
        }

        dropLeft = value;
        OnPropertyChanged("DropLeft");
      }
    }

    private DelegateCommand dropRight;

    public DelegateCommand DropRight
    {
      get { return dropRight; }
      set
      {
        if (dropRight == value)
        {
          return;
        }

        dropRight = value;
        OnPropertyChanged("DropRight");
      }
    }

    /// <summary>
    /// The Guid is matched against the model's string ids through Id.ToString(), which gives the
    /// lowercase hyphenated form, so a match happens only if the model stores its ids in that same
    /// form.
    /// </summary>
    private Guid id;
    public Guid Id
    {
      get { return id; }
      set
      {
        if (id == value)
        {
          return;
        }

        id = value;
        OnPropertyChanged("Id");
      }
    }

    private BitmapSource thumbnail;
    public BitmapSource Thumbnail
    {
      get { return thumbnail; }
      set
      {
        if (thumbnail == value)
        {
          return;
        }

        thumbnail = value;
        OnPropertyChanged("Thumbnail");
      }
    }

    private int repetitionCount;
    public int RepetitionCount
    {
      get
      {
        return repetitionCount;
      }
      set
      {
        if (repetitionCount == value)
        {
          return;
        }

        // The field is set and the change is announced before the model check below, so the bound
        // UI shows the new count even when nothing is sent to the controller.
        repetitionCount = value;
        OnPropertyChanged("RepetitionCount");

        // Only this setter writes back to the model. It copies this view model's values onto
        // PlaylistItem and sends that to the controller. Assigning the current count, or the
        // model's own count while the model is mapped in, sends nothing.
        if (PlaylistItem == null || PlaylistItem.RepetitionCount == value)
        {
          return;
        }

        Mapper.Map(this, PlaylistItem);
        MainController.Instance.UpdatePlaylistItem(PlaylistItem);
      }
    }

    private TimeSpan cumulativeDuration;
    public TimeSpan CumulativeDuration
    {
      get { return cumulativeDuration; }
      set
      {
        if (TimeSpan.Equals(cumulativeDuration, value))
        {
          return;
        }

        cumulativeDuration = value;
        OnPropertyChanged("CumulativeDuration");
      }
    }

    private TimeSpan duration;
    public TimeSpan Duration
    {
      get { return duration; }
      set
      {
        if (TimeSpan.Equals(duration, value))
        {
          return;
        }

        duration = value;
        OnPropertyChanged("Duration");
      }
    }

    private string name;
    public string Name
    {
      get { return name; }
      set
      {
        // An ordinal comparison means names that differ only in letter case still count as a
        // change and raise a notification.
        if (string.Equals(name, value, StringComparison.Ordinal))
        {
          return;
        }

        name = value;
        OnPropertyChanged("Name");
      }
    }

    private FadingBlock fadeLeft;
    public FadingBlock FadeLeft
    {
      get { return fadeLeft; }
      set
      {
        if (fadeLeft == value)
        {
          return;
        }

        fadeLeft = value;
        OnPropertyChanged("FadeLeft");
      }
    }

    private FadingBlock fadeRight;
    public FadingBlock FadeRight
    {
      get { return fadeRight; }
      set
      {
        if (fadeRight == value)
        {
          return;
        }

        fadeRight = value;
        OnPropertyChanged("FadeRight");
      }
    }

    private bool canDecode;
    public bool CanDecode
    {
      get
      {
        return canDecode;
      }
      set
      {
        if (canDecode == value)
        {
          return;
        }

        canDecode = value;
        OnPropertyChanged("CanDecode");
      }
    }

    private bool isFound;
    public bool IsFound
    {
      get { return isFound; }
      set
      {
        if (isFound == value)
        {
          return;
        }

        isFound = value;
        OnPropertyChanged("IsFound");
      }
    }

    private PlaylistItem playlistItem;
    public PlaylistItem PlaylistItem
    {
      get { return playlistItem; }
      set
      {
        if (playlistItem == value)
        {
          return;
        }

        playlistItem = value;
        OnPropertyChanged("PlaylistItem");
      }
    }

    private bool isSelected;
    public bool IsSelected
    {
      get { return isSelected; }
      set
      {
        if (isSelected == value)
        {
          return;
        }

        isSelected = value;
        OnPropertyChanged("IsSelected");
      }
    }

    /// <summary>
    /// Each instance subscribes to the shared singleton, so every item view model receives every
    /// broadcast and must filter for its own entry.
    /// </summary>
    public PlaylistItemViewModel()
    {
      CreateCommands();

      MainController.Instance.PlaylistItemFadingBlockChanging += OnReceivedFadeBlockOptions;
      MainController.Instance.CumulativeDurationUpdate += OnCumulativeDurationUpdate;
    }

    private void OnCumulativeDurationUpdate(object sender, CumulativeDurationUpdateEventArgs e)
    {
      // List.Find returns the first entry whose id matches, or null. If the playlist in the event
      // no longer contains this entry, the earlier cumulative duration is kept.
      var item = e.Playlist.Items.Find(p => p.Id == Id.ToString());
      if (item == null)
      {
        return;
      }

      CumulativeDuration = item.CumulativeDuration;
    }

    private void OnReceivedFadeBlockOptions(object sender, PlaylistItemFadingBlockChangingEventArgs e)
    {
      // The event goes to all item view models, and without this filter every item would open its
      // own dialog.
      if (Id.ToString() != e.PlaylistItem.Id)
      {
        return;
      }

      // The dialog is filled in from the event's item for the chosen side. Any side other than
      // Right is treated as Left.
      var fadingBlockWindow = new FadeSettingsWindow
      {
        Owner = Application.Current.MainWindow,
        Duration = e.FadeSide == FadeSide.Right ? e.PlaylistItem.FadingBlockRight.Duration : e.PlaylistItem.FadingBlockLeft.Duration,
        Type = e.FadeSide == FadeSide.Right ? e.PlaylistItem.FadingBlockRight.Type : e.PlaylistItem.FadingBlockLeft.Type,
        MaximumDuration = e.MaximumFadeDurationInSeconds,
        MaximumCrossFadeDuration = e.MaximumCrossFadeDurationInSeconds,
        AllowedFadeTypes = e.AllowedFadeTypes
      };


      var result = fadingBlockWindow.ShowDialog();
      // ShowDialog returns a bool?, so both false (cancelled) and null leave the model unchanged
      // and send nothing.
      if (result != true)
      {
        return;
      }

      var newFadeBlock = fadingBlockWindow.GetNewFadingBlock();
      if (e.FadeSide == FadeSide.Right)
      {
        // The new block is written to this view model's own PlaylistItem, not to the event's copy,
        // and the whole item is then sent to the controller.
        PlaylistItem.FadingBlockRight = newFadeBlock;
      }
      else
      {
        PlaylistItem.FadingBlockLeft = newFadeBlock;
      }

      MainController.Instance.UpdatePlaylistItem(PlaylistItem);
    }

    private void CreateCommands()
    {
      RemovePlaylistItem = new DelegateCommand(OnRemovePlaylistItemExecuted, true);
      ChangeFade = new DelegateCommand(OnChangeFade, true);
      Seek = new DelegateCommand(OnSeekExecuted, true);
    }

    private void OnSeekExecuted(object obj)
    {
      MainController.Instance.SeekToPlaylistItem(PlaylistItem);
    }

    /// <summary>
    /// The command parameter is unboxed to FadeSide, so a null parameter or one of any other type
    /// throws instead of sending a request.
    /// </summary>
    private void OnChangeFade(object obj)
    {
      MainController.Instance.GetConfigurablesForFadingBlock(PlaylistItem, (FadeSide)obj);
    }

    private void OnRemovePlaylistItemExecuted(object obj)
    {
      MainController.Instance.RemovePlaylistItem(PlaylistItem);
    }

    public virtual void OnPropertyChanged(string propertyName)
    {
      // Copying the delegate first means that a handler removed between the null check and the
      // call cannot cause a null invocation.
      var handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    /// <summary>
    /// After this the view model no longer gets cumulative duration updates or fade dialog
    /// requests, so it should be called when the item leaves the view.
    /// </summary>
    public void Dispose()
    {
      MainController.Instance.CumulativeDurationUpdate -= OnCumulativeDurationUpdate;
      MainController.Instance.PlaylistItemFadingBlockChanging -= OnReceivedFadeBlockOptions;
    }
  }
}
