/*
 * Holds one panel's firmware-update state for data binding and derives a status line and an
 * install countdown from it. Setting EstimatedUpdateTime resets InstallTimeLeft to the full
 * estimate. While Status is Installing or Validating, each timer tick takes one second off
 * InstallTimeLeft and sets UploadProgress to the elapsed fraction of the estimate. Message is
 * computed from Status, InstallTimeLeft and FailedMessage, so each of those setters also raises a
 * change for Message.
 */
namespace SELVEVIK.Controls.UserControls.Firmware
{
  using System;
  using System.ComponentModel;
  using System.Windows.Threading;

  using UpdateStatus = SELVEVIK.Models.FirmwareUpdateStatus.UpdateStatus;

  /// <summary>
  /// One row per panel in the firmware dialog. Its one-second timer starts in the constructor and
  /// runs until StopTimer. Ticks change nothing unless Status is Installing or Validating.
  /// </summary>
  public class FirmwareUpdateConfiguration : INotifyPropertyChanged
  {
    #region Fields

    /// <summary>
    /// Created and started in the constructor. It ticks on the dispatcher of the thread that
    /// constructs the row.
    /// </summary>
    private readonly DispatcherTimer installDispatcherTimer;

    private TimeSpan estimatedUpdateTime;

    private int id;

    private string name;

    private string address;

    private Version firmware;

    private double uploadProgress;

    private TimeSpan installTimeLeft;

    private UpdateStatus status;

    private string failedMessage;

    private bool needsUpdate;
    #endregion

    #region Constructors and Destructors

    public FirmwareUpdateConfiguration()
    {
      this.installDispatcherTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1)};
      this.installDispatcherTimer.Tick += this.OnInstallDispatcherTimerTick;
      this.installDispatcherTimer.Start();
    }
    #endregion

    #region Events

    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region Properties

    /// <summary>
    /// The view model uses this key to match controller status events to this row.
    /// </summary>
    public int Id
    {
      get
      {
        return this.id;
      }

      private set
      {
        if (this.id == value)
        {
          return;
        }

        this.id = value;
        this.OnPropertyChanged("Id");
      }
    }

    public string Name
    {
      get
      {
        return this.name;
      }

      private set
      {
        if (string.Equals(this.name, value, StringComparison.Ordinal))
        {
          return;
        }

        this.name = value;
        this.OnPropertyChanged("Name");
      }
    }

    public string Address
    {
      get
      {
        return this.address;
      }

      private set
      {
        if (string.Equals(this.address, value, StringComparison.Ordinal))
        {
          return;
        }

        this.address = value;
        this.OnPropertyChanged("Address");
      }
    }

    public Version Firmware
    {
      get
      {
        return this.firmware;
      }

      private set
      {
        if (this.firmware == value)
        {
          return;
        }

        this.firmware = value;
        this.OnPropertyChanged("Firmware");
      }
    }

    /// <summary>
    /// Outside the countdown this is only changed by callers. During Installing and Validating,
    /// each tick overwrites it.
    /// </summary>
    public double UploadProgress
    {
      get
      {
        return this.uploadProgress;
      }

      set
      {
        if (this.uploadProgress == value)
        {
          return;
        }

        this.uploadProgress = value;
        this.OnPropertyChanged("UploadProgress");
      }
    }

    public TimeSpan InstallTimeLeft
    {
      get
      {
        return this.installTimeLeft;
      }

      set
      {
        if (TimeSpan.Equals(this.installTimeLeft, value))
        {
          return;
        }

        this.installTimeLeft = value;
        // Message is announced too, because the Installing text shows the remaining time.
        this.OnPropertyChanged("Message");
        this.OnPropertyChanged("InstallTimeLeft");
      }
    }

    public TimeSpan EstimatedUpdateTime
    {
      get
      {
        return this.estimatedUpdateTime;
      }

      set
      {
        if (TimeSpan.Equals(this.estimatedUpdateTime, value))
        {
          return;
        }

        this.estimatedUpdateTime = value;
        this.OnPropertyChanged("EstimatedUpdateTime");

        // Restarts the countdown at the full estimate; for example, a 90-second estimate sets
        // InstallTimeLeft to 1:30.
        this.InstallTimeLeft = this.EstimatedUpdateTime;
      }
    }

    public string Message
    {
      get
      {
        switch (this.Status)
        {
          case UpdateStatus.Uploading:
            return "Uploading firmware ...";

          case UpdateStatus.Installing:
            // Uses the Minutes and Seconds components, not totals: 90 seconds shows "1:30", while
            // 1 hour 5 minutes shows "5:00" because hours are dropped.
            return string.Format("Installing {0:0}:{1:00} remaining", this.InstallTimeLeft.Minutes, this.InstallTimeLeft.Seconds);

          case UpdateStatus.Validating:
            return "Validating firmware ...";

          case UpdateStatus.Updated:
            return "Succesfully updated";

          case UpdateStatus.UpdateFailed:
            // A null FailedMessage produces "Failed updating: unknown.".
            return string.Format("Failed updating: {0}", this.FailedMessage ?? "unknown.");

          case UpdateStatus.Cancelled:
            return "Cancelled";

          default:
            // Any other status, including the default value, shows no text.
            return string.Empty;
        }
      }
    }

    public UpdateStatus Status
    {
      get
      {
        return this.status;
      }

      set
      {
        if (this.status == value)
        {
          return;
        }

        this.status = value;
        this.OnPropertyChanged("Message");
        this.OnPropertyChanged("Status");
      }
    }

    public string FailedMessage
    {
      get
      {
        return this.failedMessage;
      }

      set
      {
        if (string.Equals(this.failedMessage, value, StringComparison.Ordinal))
        {
          return;
        }

        this.failedMessage = value;
        this.OnPropertyChanged("Message");
        this.OnPropertyChanged("FailedMessage");
      }
    }

    public bool NeedsUpdate
    {
      get
      {
        return this.needsUpdate;
      }

      set
      {
        if (this.needsUpdate == value)
        {
          return;
        }

        this.needsUpdate = value;
        this.OnPropertyChanged("NeedsUpdate");
      }
    }
    #endregion

    #region Methods

    private void OnInstallDispatcherTimerTick(object sender, EventArgs e)
    {
      // In other statuses, the time left and the progress are left untouched.
      if (this.Status != UpdateStatus.Installing && this.Status != UpdateStatus.Validating)
      {
        return;
      }

      var newTimeLeft = this.InstallTimeLeft - TimeSpan.FromSeconds(1);
      // Clamped at zero, so InstallTimeLeft never goes negative when a tick arrives after the
      // estimate has run out.
      this.InstallTimeLeft = newTimeLeft < TimeSpan.Zero ? TimeSpan.Zero : newTimeLeft;

      // For example, a 60-second estimate with 45 seconds left gives 1 - 45/60 = 0.25; it reaches
      // 1 once the time left is clamped to zero.
      this.UploadProgress = 1 - this.InstallTimeLeft.TotalSeconds / this.EstimatedUpdateTime.TotalSeconds;
    }

    /// <summary>
    /// Stops the countdown timer. A running DispatcherTimer is held by its dispatcher, and this
    /// row with it, so the dialog stops every row's timer when it closes.
    /// </summary>
    public void StopTimer()
    {
      this.installDispatcherTimer.Stop();
    }

    public virtual void OnPropertyChanged(string propertyName)
    {
      var handler = this.PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion
  }
}
