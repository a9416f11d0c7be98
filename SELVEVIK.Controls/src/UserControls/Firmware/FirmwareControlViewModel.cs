/*
 * Drives a firmware-update dialog that lists the panels reported by MainController, lets the user
 * update a selection of them, and cancels uploads one at a time or all together. The constructor
 * subscribes to the controller's update events and then asks it to retrieve updateable panels. The
 * reply fills the full row list and a preselected list of rows that need updating. Per-panel
 * status events are applied to the matching row by Id. Start, finish and failure events toggle
 * IsBusy, which gates the commands and CanClose. When an update run ends, results are counted from
 * the row statuses and reported through FinishedUpdating, unless some row was cancelled. Dispose
 * detaches the handlers and stops every row's timer.
 */
namespace SELVEVIK.Controls.UserControls.Firmware
{
  using System;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows.Input;

  using AutoMapper;

  using SELVEVIK.Controllers;
  using SELVEVIK.Controllers.Firmware;
  using SELVEVIK.Models;

  using UpdateStatus = SELVEVIK.Models.FirmwareUpdateStatus.UpdateStatus;

  public class FirmwareControlViewModel : INotifyPropertyChanged, IDisposable
  {
    #region Fields

    private DelegateCommand updateFirmwares;

    private DelegateCommand cancelUpdate;

    private DelegateCommand cancelUpdates;

    private DelegateCommand requestClose;

    /// <summary>
    /// Every row received from the controller, kept in arrival order; status events look rows up
    /// here by Id.
    /// </summary>
    private ObservableCollection<FirmwareUpdateConfiguration> firmwareUpdateConfigurations;

    /// <summary>
    /// The rows sent by UpdateFirmwares; starts with the rows whose NeedsUpdate was true on
    /// arrival.
    /// </summary>
    private ObservableCollection<FirmwareUpdateConfiguration> selectedFirmwareUpdateConfigurations;

    /// <summary>
    /// True from the UpdatingPanels event until UpdatedPanels or UpdatePanelsFailed.
    /// </summary>
    private bool isBusy;

    #endregion

    #region Public Events

    public event PropertyChangedEventHandler PropertyChanged;

    public event EventHandler Closing;

    /// <summary>
    /// Raised when a retrieval leaves the row list empty.
    /// </summary>
    public event EventHandler NoUpdates;

    /// <summary>
    /// Raised after an update run only if no row ended as Cancelled.
    /// </summary>
    public event EventHandler<FirmwareUpdateFinished> FinishedUpdating;

    #endregion

    #region Public Properties

    public DelegateCommand UpdateFirmwares
    {
      get
      {
        return this.updateFirmwares;
      }

      set
      {
        if (this.updateFirmwares == value)
        {
          return;
        }

        this.updateFirmwares = value;
        this.OnPropertyChanged("UpdateFirmwares");
      }
    }

    public DelegateCommand CancelUpdate
    {
      get
      {
        return this.cancelUpdate;
      }

      set
      {
        if (this.cancelUpdate == value)
        {
          return;
        }

        this.cancelUpdate = value;
        this.OnPropertyChanged("CancelUpdate");
      }
    }

    public DelegateCommand CancelUpdates
    {
      get
      {
        return this.cancelUpdates;
      }

      set
      {
        if (this.cancelUpdates == value)
        {
          return;
        }

        this.cancelUpdates = value;
        this.OnPropertyChanged("CancelUpdates");
      }
    }

    public DelegateCommand RequestClose
    {
      get
      {
        return this.requestClose;
      }

      set
      {
        if (this.requestClose == value)
        {
          return;
        }

        this.requestClose = value;
        this.OnPropertyChanged("RequestClose");
      }
    }

    public ObservableCollection<FirmwareUpdateConfiguration> FirmwareUpdateConfigurations
    {
      get
      {
        return this.firmwareUpdateConfigurations;
      }

      set
      {
        if (this.firmwareUpdateConfigurations == value)
        {
          return;
        }

        this.firmwareUpdateConfigurations = value;
        this.OnPropertyChanged("FirmwareUpdateConfigurations");
      }
    }

    public ObservableCollection<FirmwareUpdateConfiguration> SelectedFirmwareUpdateConfigurations
    {
      get
      {
        return this.selectedFirmwareUpdateConfigurations;
      }

      set
      {
        if (this.selectedFirmwareUpdateConfigurations == value)
        {
          return;
        }

        this.selectedFirmwareUpdateConfigurations = value;
        this.OnPropertyChanged("SelectedFirmwareUpdateConfigurations");
      }
    }

    public bool IsBusy
    {
      get
      {
        return this.isBusy;
      }

      set
      {
        if (this.isBusy == value)
        {
          return;
        }

        this.isBusy = value;
        // CanClose is computed from IsBusy, so its change is announced together with IsBusy's.
        this.OnPropertyChanged("CanClose");
        this.OnPropertyChanged("IsBusy");
      }
    }

    public bool CanClose
    {
      get
      {
        return !this.IsBusy;
      }
    }

    #endregion

    #region Constructors and Destructors

    public FirmwareControlViewModel()
    {
      // Both collections must exist before the handlers are attached, because the handlers add to
      // them.
      this.FirmwareUpdateConfigurations = new ObservableCollection<FirmwareUpdateConfiguration>();
      this.SelectedFirmwareUpdateConfigurations = new ObservableCollection<FirmwareUpdateConfiguration>();

      this.CreateCommands();
      this.SubscribeToFirmwareUpdateEvents();
      // The handlers are attached first, so they are in place even if the controller raises
      // UpdateablePanels during this call.
      MainController.Instance.RetrieveUpdateablePanels();
    }

    public void Dispose()
    {
      this.UnsubscribeToFirmwareUpdateEvents();
      // Each row's timer keeps running until it is stopped here.
      foreach (var configuration in this.FirmwareUpdateConfigurations)
      {
        configuration.StopTimer();
      }
    }
    #endregion

    #region Methods

    private void CreateCommands()
    {
      this.UpdateFirmwares = new DelegateCommand(this.OnUpdateFirmwaresExecuted, this.CanUpdateFirmwaresExecute, true);
      this.CancelUpdate = new DelegateCommand(this.OnCancelUpdateExecuted, this.CanCancelUpdateExecute, true);
      this.CancelUpdates = new DelegateCommand(this.OnCancelUpdatesExecuted, this.CanCancelUpdatesExecute, true);
      this.RequestClose = new DelegateCommand(this.OnRequestCloseExecuted, this.CanRequestCloseExecute, true);
    }

    private void SubscribeToFirmwareUpdateEvents()
    {
      MainController.Instance.UpdateablePanels += this.OnRetrievedUpdateablePanels;
      MainController.Instance.UpdatingPanelChanged += this.OnUpdatingPanelChanged;
      MainController.Instance.UpdatingPanels += this.OnUpdatingPanels;
      MainController.Instance.UpdatedPanels += this.OnUpdatedPanels;
      MainController.Instance.UpdatePanelsFailed += this.OnUpdatePanelsFailed;
    }

    private void UnsubscribeToFirmwareUpdateEvents()
    {
      MainController.Instance.UpdateablePanels -= this.OnRetrievedUpdateablePanels;
      MainController.Instance.UpdatingPanelChanged -= this.OnUpdatingPanelChanged;
      MainController.Instance.UpdatingPanels -= this.OnUpdatingPanels;
      MainController.Instance.UpdatedPanels -= this.OnUpdatedPanels;
      MainController.Instance.UpdatePanelsFailed -= this.OnUpdatePanelsFailed;
    }

    private void OnUpdatingPanelChanged(object sender, UpdatingPanelChangedEventArgs e)
    {
      // Status events for an Id that has no row are ignored.
      var configuration = this.FirmwareUpdateConfigurations.FirstOrDefault(f => f.Id == e.UpdateStatus.Id);
      if (configuration == null)
      {
        return;
      }

      // Maps the status onto the existing row rather than replacing it, so bound views receive
      // that row's property-change notifications.
      Mapper.Map(e.UpdateStatus, configuration);
      configuration.FailedMessage = e.Message;

      // Makes WPF re-query CanExecute, because whether the cancel commands are available depends
      // on the rows' Uploading status.
      CommandManager.InvalidateRequerySuggested();
    }

    private void OnRetrievedUpdateablePanels(object sender, UpdateablePanelsEventArgs e)
    {
      // Rows are appended to the list rather than replacing it, so each raise of this event adds
      // to what is already shown.
      var configurations = Mapper.Map<FirmwareUpdateConfiguration[]>(e.NetworkConfigurations);

      foreach (var configuration in configurations)
      {
        this.FirmwareUpdateConfigurations.Add(configuration);
        if (configuration.NeedsUpdate)
        {
          this.SelectedFirmwareUpdateConfigurations.Add(configuration);
        }
      }

      // Checks the whole list, so NoUpdates fires only when this batch was empty and no rows
      // arrived earlier.
      if (!this.FirmwareUpdateConfigurations.Any())
      {
        this.RaiseNoUpdatesEvent();
      }
    }

    private void OnUpdatePanelsFailed(object sender, UpdatePanelsFailedEventArgs e)
    {
      this.DetermineFinishedUpdatingResults();
    }

    private void OnUpdatedPanels(object sender, EventArgs e)
    {
      this.DetermineFinishedUpdatingResults();
    }

    private void DetermineFinishedUpdatingResults()
    {
      // IsBusy is cleared before the cancelled check, so the commands and closing are re-enabled
      // even when no result is reported.
      this.IsBusy = false;
      CommandManager.InvalidateRequerySuggested();

      var cancelledUpdates = this.FirmwareUpdateConfigurations.Count(f => f.Status == UpdateStatus.Cancelled);

      // A single cancelled row suppresses the report; for example, three Updated rows and one
      // Cancelled row raise nothing.
      if (cancelledUpdates > 0)
      {
        return;
      }

      // For example, two Updated rows, one UpdateFailed row and one still Uploading give
      // SuccessfulUpdates 2 and FailedUpdates 1; other statuses are counted in neither total.
      var result = new FirmwareUpdateFinished
      {
        SuccessfulUpdates = this.FirmwareUpdateConfigurations.Count(f => f.Status == UpdateStatus.Updated),
        FailedUpdates = this.FirmwareUpdateConfigurations.Count(f => f.Status == UpdateStatus.UpdateFailed)
      };

      this.RaiseFinishedUpdatingEvents(result);
    }

    private void OnUpdatingPanels(object sender, EventArgs e)
    {
      this.IsBusy = true;
      CommandManager.InvalidateRequerySuggested();
    }

    private void OnUpdateFirmwaresExecuted(object parameter)
    {
      // Only the selected rows are converted back to NetworkConfiguration and passed to the
      // controller.
      var firmwareUpdateConfigurations = Mapper.Map<NetworkConfiguration[]>(this.SelectedFirmwareUpdateConfigurations).ToList();
      MainController.Instance.UpdatePanels(firmwareUpdateConfigurations);
    }

    private bool CanUpdateFirmwaresExecute(object parameter)
    {
      // Requires at least one selected row and no update already running.
      return this.SelectedFirmwareUpdateConfigurations.Any() && !this.IsBusy;
    }

    private void OnCancelUpdateExecuted(object obj)
    {
      // The command parameter is the row to cancel; CanCancelUpdateExecute keeps this from running
      // for anything that is not an Uploading row.
      var configuration = obj as FirmwareUpdateConfiguration;

      var updateStatus = Mapper.Map<FirmwareUpdateStatus>(configuration);
      MainController.Instance.CancelUpdate(updateStatus);
    }

    private bool CanCancelUpdateExecute(object obj)
    {
      var configuration = obj as FirmwareUpdateConfiguration;
      if (configuration == null)
      {
        return false;
      }

      // Rows that are Installing or Validating cannot be cancelled; only Uploading rows can.
      return configuration.Status == UpdateStatus.Uploading;
    }

    private void OnCancelUpdatesExecuted(object obj)
    {
      // Makes one CancelUpdate call for each row that is Uploading at this moment.
      foreach (var configuration in this.FirmwareUpdateConfigurations)
      {
        if (configuration.Status == UpdateStatus.Uploading)
        {
          var updateStatus = Mapper.Map<FirmwareUpdateStatus>(configuration);
          MainController.Instance.CancelUpdate(updateStatus);
        }
      }
    }

    private bool CanCancelUpdatesExecute(object obj)
    {
      var activeFirmwareUpdate = this.FirmwareUpdateConfigurations.FirstOrDefault(f => f.Status == UpdateStatus.Uploading);
      return activeFirmwareUpdate != null;
    }

    private void OnRequestCloseExecuted(object obj)
    {
      this.RaiseClosingEvent();
    }

    /// <summary>
    /// Uses the same rule as CanClose: closing is blocked while an update runs.
    /// </summary>
    private bool CanRequestCloseExecute(object obj)
    {
      return !this.IsBusy;
    }

    private void RaiseClosingEvent()
    {
      var handler = this.Closing;
      if (handler != null)
      {
        handler(this, EventArgs.Empty);
      }
    }

    private void RaiseNoUpdatesEvent()
    {
      var handler = this.NoUpdates;
      if (handler != null)
      {
        handler(this, EventArgs.Empty);
      }
    }

    private void RaiseFinishedUpdatingEvents(FirmwareUpdateFinished e)
    {
      var handler = this.FinishedUpdating;
      if (handler != null)
      {
        handler(this, e);
      }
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
