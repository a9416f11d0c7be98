using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELVEVIK.Common;
using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controls.UserControls.Network;
using SELVEVIK.Controls.Windows;
using SELVEVIK.Models;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TransitionEffects;
using UserControl = System.Windows.Controls.UserControl;

namespace SELVEVIK.Controls.UserControls
{
    /// <inheritdoc cref="UserControl"/>
    /// <summary>
    /// A user control that contains an navigator control and the applications views, based on the applications views that exists in the application.
    /// </summary>
    public partial class ApplicationViewsManagerControl : UserControl
    {
        /// <summary>
        /// Used for accessing the dependency property ApplicationViews. Each application view is added to the end of the list.
        /// </summary>
        public static readonly DependencyProperty ApplicationViewsProperty = DependencyProperty.Register(
            "ApplicationViews", typeof(ObservableCollection<ApplicationView>), typeof(ApplicationViewsManagerControl), new UIPropertyMetadata(new ObservableCollection<ApplicationView>()));
        /// <summary>
        /// Used for accessing the dependency property CurrentApplicationView.
        /// </summary>
        public static readonly DependencyProperty CurrentApplicationViewProperty = DependencyProperty.Register("CurrentApplicationView", typeof(ApplicationView), typeof(ApplicationViewsManagerControl), new UIPropertyMetadata(null, null));
        /// <summary>
        /// Used for accessing the dependency property HasNextApplicationView.
        /// </summary>
        public static readonly DependencyProperty HasNextApplicationViewProperty = DependencyProperty.Register("HasNextApplicationView", typeof(bool), typeof(ApplicationViewsManagerControl), new UIPropertyMetadata(false));
        /// <summary>
        /// Used for accessing the dependency property HasPreviousApplicationView.
        /// </summary>
        public static readonly DependencyProperty HasPreviousApplicationViewProperty = DependencyProperty.Register("HasPreviousApplicationView", typeof(bool), typeof(ApplicationViewsManagerControl), new UIPropertyMetadata(false));

        private bool isProjectChanged;
        private bool isLocked;
        private string defaultProjectDirectory;
        private string defaultProjectName;
        private string latestContentDirectory;
        private string latestSurfaceDirectory;
        private string recentProject;

        /// <summary>
        /// Gets or sets the application views, which are shown to the user, each object in the collection represents one view.
        /// This property is a dependency property.
        /// </summary>
        public ObservableCollection<ApplicationView> ApplicationViews
        {
            get { return (ObservableCollection<ApplicationView>)GetValue(ApplicationViewsProperty); }
            set { SetValue(ApplicationViewsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the current application view, this application view is shown to the user via a sliding dock panel transition.
        /// This property is a dependency property.
        /// </summary>
        public ApplicationView CurrentApplicationView
        {
            get { return (ApplicationView)GetValue(CurrentApplicationViewProperty); }
            set { SetValue(CurrentApplicationViewProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current applicationview has a next application view, if so then we should show the next button, otherwise hide it to the user.
        /// This property is a dependency property.
        /// </summary>
        public bool HasNextApplicationView
        {
            get { return (bool)GetValue(HasNextApplicationViewProperty); }
            set { SetValue(HasNextApplicationViewProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current applicationview has a previous application view, if so then we should show the previous button, otherwise hide it to the user.
        /// This property is a dependency property.
        /// </summary>
        public bool HasPreviousApplicationView
        {
            get { return (bool)GetValue(HasPreviousApplicationViewProperty); }
            set { SetValue(HasPreviousApplicationViewProperty, value); }
        }

        /// <summary>
        /// Represents a user control that contains an navigator control and the applications views.
        /// </summary>
        public ApplicationViewsManagerControl()
        {
            InitializeComponent();
            this.ApplicationViews = new ObservableCollection<ApplicationView>();

            // Skip the initialization in the designer
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            this.Initialize();
        }

        /// <summary>
        /// Navigates to the next application view.
        /// </summary>
        public void OnGoToNextStepExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.ActivateTransition(new SlideAndZoomTransition()
            {
                SlideDirection = System.Windows.FlowDirection.RightToLeft
            });

            int index = this.ApplicationViews.IndexOf(this.CurrentApplicationView);

            index++;
            if (index >= this.ApplicationViews.Count)
            {
                return;
            }

            this.CurrentApplicationView = this.ApplicationViews[index];
        }

        /// <summary>
        /// Navigates to the previous application view.
        /// </summary>
        public void OnGoToPreviousStepExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.ActivateTransition(new SlideAndZoomTransition()
            {
                SlideDirection = System.Windows.FlowDirection.LeftToRight
            });

            int index = this.ApplicationViews.IndexOf(this.CurrentApplicationView);

            index--;
            if (index < 0)
            {
                return;
            }

            this.CurrentApplicationView = this.ApplicationViews[index];
        }

        /// <summary>
        /// Determines whether navigating to the next application view is possible.
        /// </summary>
        public void OnGoToNextStepCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.HasNextApplicationView;
        }

        /// <summary>
        /// Determines whether navigating to the previous application view is possible.
        /// </summary>
        public void OnGoToPreviousStepCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.HasPreviousApplicationView;
        }

        /// <summary>
        /// Adds an application view to the control to be shown to the user.
        /// </summary>
        /// <param name="applicationView">the application view descriptor.</param>
        public void AddApplicationView(ApplicationView applicationView)
        {
            int numberIdentifier = this.ApplicationViews.Count;
            numberIdentifier++;
            applicationView.NumberIdentifier = numberIdentifier;
            this.ApplicationViews.Add(applicationView);

            if (numberIdentifier == 1)
            {
                this.CurrentApplicationView = this.ApplicationViews[0];
            }

            // Views added after the first change no selection, so the previous/next state is updated here too.
            this.OnApplicationViewChanged(this, null);
        }

        private void Initialize()
        {
            Application.Current.MainWindow.Closing += OnMainWindowClosing;

            MainController.Instance.ProjectLoading += OnProjectLoading;
            MainController.Instance.ProjectLoaded += OnProjectLoaded;
            MainController.Instance.LoadingProjectFailed += OnProjectLoadingFailed;
            MainController.Instance.SurfaceImporting += OnSurfaceImporting;
            MainController.Instance.SurfaceImported += OnSurfaceImported;
            MainController.Instance.ImportingSurfaceFailed += OnImportingSurfaceFailed;
            MainController.Instance.ProjectSaving += OnProjectSaving;
            MainController.Instance.ProjectSaved += OnProjectSaved;
            MainController.Instance.FailedSavingProject += OnFailedSavingProject;
            MainController.Instance.ProjectCreating += OnProjectCreating;
            MainController.Instance.ProjectCreated += OnProjectCreated;
            MainController.Instance.SurfaceExporting += OnSurfaceExporting;
            MainController.Instance.SurfaceExported += OnSurfaceExported;
            MainController.Instance.FailedExportingSurface += OnFailedExportingSurface;
            MainController.Instance.FailedImportingOnlineSurface += this.OnFailedImportingOnlineSurface;
            MainController.Instance.CloseApplication += OnCloseApplication;
            MainController.Instance.LoadProjectAction += OnLoadProjectAction;
            MainController.Instance.ProjectChanged += OnProjectChanged;
            MainController.Instance.AskForSaveWanted += OnAskForSaveWanted;
            MainController.Instance.AskForSaveLocation += OnAskForSaveLocation;
            MainController.Instance.PackAndGoAction += OnPackAndGoAction;

            this.isProjectChanged = false;
            this.UpdateWindowTitle();

            this.defaultProjectDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            this.defaultProjectDirectory = Path.Combine(this.defaultProjectDirectory, @"Zentevik SELVEVIK\Content Manager");

            this.defaultProjectName = "default";
        }

        private void OnFailedImportingOnlineSurface(object sender, FailedImportingOnlineSurfaceEventArgs e)
        {
            MessageBox.Show(Application.Current.MainWindow, string.Format("Retrieving surface failed:{0}{1}", Environment.NewLine, e.Exception.Message), "Importing surface", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        private void UpdateWindowTitle()
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("Content Manager");
            stringBuilder.Append(" - ");
            stringBuilder.Append(GetApplicationVersion().ToString(3));
            stringBuilder.Append(" - [");
            stringBuilder.Append(MainController.Instance.IsProjectSaved ? MainController.Instance.ProjectName : "Untitled");

            if (this.isProjectChanged)
            {
                stringBuilder.Append("*");
            }

            stringBuilder.Append("]");

            Application.Current.MainWindow.Title = stringBuilder.ToString();
        }

        private static Version GetApplicationVersion()
        {
            var assembly = System.Reflection.Assembly.GetEntryAssembly() ?? System.Reflection.Assembly.GetExecutingAssembly();
            var name = assembly.GetName();
            Version version = name.Version;
            return version;
        }

        private void OnSurfaceImported(object sender, EventArgs e)
        {
            // Unlock the window
            UserControlCommands.UnlockWindow.Execute(null, this);
        }

        private void OnSurfaceImporting(object sender, EventArgs e)
        {
            // Lock the window
            UserControlCommands.LockWindow.Execute(null, this);
        }

        private void OnImportingSurfaceFailed(object sender, ImportingSurfaceFailedEventArgs e)
        {
            MessageBox.Show(Application.Current.MainWindow, e.Reason, "Failed to import the surface configuration", MessageBoxButton.OK, MessageBoxImage.Hand);

            // Unlock the window
            UserControlCommands.UnlockWindow.Execute(null, this);
        }

        private void OnPackAndGoAction(object sender, EventArgs e)
        {
            MainController.Instance.StopPreview();
            MainController.Instance.StopInventoryItem();

            PackAndGoWindow window = new PackAndGoWindow
            {
                Owner = Application.Current.MainWindow
            };

            window.ShowDialog();
        }

        private void OnAskForSaveLocation(object sender, SaveWorkflowPackageEventArgs e)
        {
            SaveProjectDialog dialog = new SaveProjectDialog
            {
                Owner = Application.Current.MainWindow
            };

            if (dialog.ShowDialog() == true)
            {
                SaveWorkflowPackage package = e.Package;
                package.SaveLocationRequired = false;
                package.Location = dialog.SelectedPath;
                package.Name = dialog.SelectedName;
                MainController.Instance.ExecuteSaveWorkflow(package);
            }
        }

        private void OnAskForSaveWanted(object sender, SaveWorkflowPackageEventArgs e)
        {
            var message = MainController.Instance.IsProjectSaved
                ? string.Format("Would you like to save the changes to {0}?", MainController.Instance.ProjectName)
                : "Would you like to save the project?";

            var saveChangesResult = MessageBox.Show(Application.Current.MainWindow, message, "Content Manager", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

            SaveWorkflowPackage package = e.Package;
            package.SaveWanted = true;

            switch (saveChangesResult)
            {
                case MessageBoxResult.Yes:
                    // save is wanted
                    package.SaveWanted = true;
                    MainController.Instance.ExecuteSaveWorkflow(package);
                    break;
                case MessageBoxResult.No:
                    // save is not wanted
                    package.SaveWanted = false;
                    MainController.Instance.ExecuteSaveWorkflow(package);
                    break;
                case MessageBoxResult.Cancel:
                    // save process is not wanted
                    break;
            }
        }

        private void OnProjectChanged(object sender, ProjectChangedEventArgs e)
        {
            this.isProjectChanged = e.IsChanged;
            this.UpdateWindowTitle();
        }

        private void OnLoadProjectAction(object sender, EventArgs e)
        {
            string projectFile = this.recentProject;
            this.recentProject = null;

            if (string.IsNullOrEmpty(projectFile))
            {
                string defaultDirectory = MainController.Instance.ProjectDirectory;

                if (string.IsNullOrEmpty(defaultDirectory))
                {
                    defaultDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

                if (string.IsNullOrEmpty(defaultDirectory))
                {
                    defaultDirectory = @"C:\";
                }

                var openFileDialog = new OpenFileDialog
                {
                    InitialDirectory = defaultDirectory,
                    Multiselect = false,
                    Filter = "Content Manager Project files (*.lcp)|*.lcp|All files (*.*)|*.*",
                };

                var fileResult = openFileDialog.ShowDialog();
                if (fileResult == null || fileResult.Value == false)
                {
                    return;
                }

                projectFile = openFileDialog.FileName;
            }

            MainController.Instance.StopPreview();
            MainController.Instance.StopInventoryItem();
            MainController.Instance.LoadProject(projectFile);
        }

        private void OnCloseApplication(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void OnProjectSaved(object sender, EventArgs e)
        {
            // Update the title bar since the project has been saved.
            UpdateWindowTitle();

            // Unlock the window
            UserControlCommands.UnlockWindow.Execute(null, this);
        }

        private void OnProjectSaving(object sender, EventArgs e)
        {
            // Lock the window
            UserControlCommands.LockWindow.Execute(null, this);
        }

        private void OnFailedSavingProject(object sender, FailedSavingProjectEventArgs e)
        {
            MessageBox.Show(Application.Current.MainWindow, e.Exception.Message, "Failed to save the project!", MessageBoxButton.OK, MessageBoxImage.Hand);

            // Update the title bar
            UpdateWindowTitle();

            // Unlock the window
            UserControlCommands.UnlockWindow.Execute(null, this);
        }

        private void OnSurfaceExporting(object sender, EventArgs e)
        {
            // Lock the window
            UserControlCommands.LockWindow.Execute(null, this);
        }

        private void OnSurfaceExported(object sender, EventArgs e)
        {
            // Unlock the window
            UserControlCommands.UnlockWindow.Execute(null, this);
        }

        private void OnFailedExportingSurface(object sender, FailedExportingSurfaceEventArgs e)
        {
            ErrorDialog.Show("Failed to export the surface configuration!", e.Exception);

            // Unlock the window
            UserControlCommands.UnlockWindow.Execute(null, this);
        }

        private void OnProjectCreating(object sender, EventArgs e)
        {
            // Lock the window
            UserControlCommands.LockWindow.Execute(null, this);
        }

        private void OnProjectCreated(object sender, EventArgs e)
        {
            // Update the title bar since we have a new project.
            UpdateWindowTitle();

            ChangeApplicationView(ViewIdentifier.SurfaceConfigurator);

            // Unlock the window
            UserControlCommands.UnlockWindow.Execute(null, this);
        }

        private void OnMainWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            ApplicationCommands.Close.Execute(null, this);
        }

        private void OnProjectLoaded(object sender, EventArgs e)
        {
            // Update the title bar since we have a new project.
            UpdateWindowTitle();

            ChangeApplicationView(ViewIdentifier.SurfaceConfigurator);

            // Unlock the window
            UserControlCommands.UnlockWindow.Execute(null, this);
        }

        private void OnProjectLoadingFailed(object sender, LoadingProjectFailedEventArgs e)
        {
            MessageBox.Show(Application.Current.MainWindow, e.Reason, "Failed to open the project", MessageBoxButton.OK, MessageBoxImage.Hand);

            // Make the title bar readable again, since there's no open project
            UpdateWindowTitle();

            // Unlock the window
            UserControlCommands.UnlockWindow.Execute(null, this);
        }

        private void OnProjectLoading(object sender, EventArgs e)
        {
            // Lock the window
            UserControlCommands.LockWindow.Execute(null, this);
        }

        /// <summary>
        /// Called when [new project executed].
        /// </summary>
        public void OnNewProjectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MainController.Instance.ExecuteSaveWorkflow(new SaveWorkflowPackage { FinishedAction = SaveWorkflowPackage.Action.New });
        }

        /// <summary>
        /// Called when [open executed].
        /// </summary>
        public void OnOpenExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.recentProject = null;

            var package = new SaveWorkflowPackage
            {
                FinishedAction = SaveWorkflowPackage.Action.Load
            };

            MainController.Instance.ExecuteSaveWorkflow(package);
        }

        /// <summary>
        /// Called when [open default project executed].
        /// </summary>
        public void OnOpenDefaultProjectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var package = new SaveWorkflowPackage
            {
                FinishedAction = SaveWorkflowPackage.Action.OpenDefault
            };

            MainController.Instance.ExecuteSaveWorkflow(package);
        }

        /// <summary>
        /// Called when [open default project can execute].
        /// </summary>
        public void OnOpenDefaultProjectCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            string projectFile = Path.Combine(Path.Combine(this.defaultProjectDirectory, this.defaultProjectName), this.defaultProjectName) + DataController.ProjectExtension;

            e.CanExecute = File.Exists(projectFile);
        }

        /// <summary>
        /// Called when [save project executed].
        /// </summary>
        public void OnSaveProjectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var package = new SaveWorkflowPackage
            {
                SaveWanted = true
            };

            MainController.Instance.ExecuteSaveWorkflow(package);
        }

        /// <summary>
        /// Called when [save project as executed].
        /// </summary>
        public void OnSaveAsProjectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var package = new SaveWorkflowPackage
            {
                SaveWanted = true,
                SaveLocationRequired = true
            };

            MainController.Instance.ExecuteSaveWorkflow(package);
        }

        /// <summary>
        /// Called when [save default project executed].
        /// </summary>
        public void OnSaveDefaultProjectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (MessageBox.Show(Application.Current.MainWindow, "Are you sure to save the current project as the default project?", "Save default project", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            var package = new SaveWorkflowPackage
            {
                Name = this.defaultProjectName,
                Location = this.defaultProjectDirectory,
                SaveLocationRequired = false,
                SaveWanted = true
            };

            MainController.Instance.ExecuteSaveWorkflow(package);
        }

        /// <summary>
        /// Called when [pack and go executed].
        /// </summary>
        public void OnPackAndGoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.isLocked)
            {
                return;
            }

            MainController.Instance.ExecuteSaveWorkflow(new SaveWorkflowPackage { FinishedAction = SaveWorkflowPackage.Action.PackAndGo });
        }

        /// <summary>
        /// Called when [load recent project executed].
        /// </summary>
        public void OnLoadRecentProjectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Parameter as string))
            {
                return;
            }

            this.recentProject = e.Parameter as string;

            var package = new SaveWorkflowPackage
            {
                FinishedAction = SaveWorkflowPackage.Action.Load
            };

            MainController.Instance.ExecuteSaveWorkflow(package);
        }

        /// <summary>
        /// Called when [close executed].
        /// </summary>
        public void OnCloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var package = new SaveWorkflowPackage
            {
                FinishedAction = SaveWorkflowPackage.Action.Close
            };

            MainController.Instance.ExecuteSaveWorkflow(package);
        }

        private void OnNavigationListPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.ActivateTransition(new FadeTransition());
        }

        private void OnApplicationViewChanged(object sender, SelectionChangedEventArgs e)
        {
            this.HasPreviousApplicationView = true;
            this.HasNextApplicationView = true;

            if (this.listNavigation.Items.Count == 0)
            {
                this.HasPreviousApplicationView = false;
                this.HasNextApplicationView = false;
            }

            if (this.listNavigation.SelectedIndex == 0)
            {
                this.HasPreviousApplicationView = false;
            }

            if (this.listNavigation.SelectedIndex == this.listNavigation.Items.Count - 1)
            {
                this.HasNextApplicationView = false;
            }
        }

        /// <summary>
        /// Called when [help executed].
        /// </summary>
        public void OnHelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.isLocked)
            {
                return;
            }

            string applicationPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string filePath = "Content Manager User Manual.pdf";
            if (applicationPath != null)
            {
                filePath = Path.Combine(applicationPath, filePath);
            }

            if (File.Exists(filePath))
            {
                System.Diagnostics.Process.Start(filePath);
                return;
            }

            MessageBox.Show(Application.Current.MainWindow, "No user manual available", "Manual", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Called when [update firmware executed].
        /// </summary>
        public void OnUpdateFirmwareExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FirmwareUpdateWindow window = new FirmwareUpdateWindow
            {
                Owner = Application.Current.MainWindow
            };

            window.ShowDialog();
        }

        /// <summary>
        /// Called when [about click].
        /// </summary>
        public void OnAboutClick(object sender, RoutedEventArgs e)
        {
            AboutWindow window = new AboutWindow
            {
                Owner = Application.Current.MainWindow
            };

            window.ShowDialog();
        }

        /// <summary>
        /// Called when [lock window executed].
        /// </summary>
        public void OnLockWindowExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.gridNavigation.IsEnabled = false;
            this.isLocked = true;
        }

        /// <summary>
        /// Called when [unlock window executed].
        /// </summary>
        public void OnUnlockWindowExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.gridNavigation.IsEnabled = true;
            this.isLocked = false;
        }

        /// <summary>
        /// Called when [cancel rendering executed].
        /// </summary>
        public void OnCancelRenderingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MainController.Instance.CancelRendering();
        }

        /// <summary>
        /// Called when [start rendering executed].
        /// </summary>
        public void OnStartRenderingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MainController.Instance.StartRendering(e.Parameter as string);
        }

        /// <summary>
        /// Called when [import media executed].
        /// </summary>
        public void OnImportMediaExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            string initialDirectory = this.latestContentDirectory;
            if (string.IsNullOrEmpty(initialDirectory))
            {
                initialDirectory = MainController.Instance.ProjectDirectory;
            }

            if (string.IsNullOrEmpty(initialDirectory))
            {
                initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            if (string.IsNullOrEmpty(initialDirectory))
            {
                initialDirectory = @"C:\";
            }

            var openFileDialog = new OpenFileDialog
            {
                InitialDirectory = initialDirectory,
                Multiselect = true,
                Filter = "All Supported Files|*.wmv"
            };

            var fileResult = openFileDialog.ShowDialog();
            if (fileResult == null || fileResult.Value == false)
            {
                return;
            }

            // set the directory were next time the browse window starts
            this.latestContentDirectory = Path.GetDirectoryName(openFileDialog.FileNames[0]);

            ImportContentWindow window = new ImportContentWindow(openFileDialog.FileNames)
            {
                Owner = Application.Current.MainWindow
            };

            window.ShowDialog();
        }

        /// <summary>
        /// Called when [import media can execute].
        /// </summary>
        public void OnImportMediaCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CurrentApplicationView.Id == ViewIdentifier.ContentManager;
        }

        /// <summary>
        /// Called when [import surface executed].
        /// </summary>
        public void OnImportSurfaceExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            string initialDirectory = this.latestSurfaceDirectory;
            if (string.IsNullOrEmpty(initialDirectory))
            {
                initialDirectory = MainController.Instance.ProjectDirectory;
            }

            if (string.IsNullOrEmpty(initialDirectory))
            {
                initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            if (string.IsNullOrEmpty(initialDirectory))
            {
                initialDirectory = @"C:\";
            }

            var openFileDialog = new OpenFileDialog
            {
                InitialDirectory = initialDirectory,
                Multiselect = false,
                Filter = "All Supported Files|*.lsc|Surface Configuration(*.lsc)|*.lsc"
            };

            var fileResult = openFileDialog.ShowDialog();
            if (fileResult == null || fileResult.Value == false)
            {
                return;
            }

            // set the directory were next time the browse window starts
            this.latestSurfaceDirectory = Path.GetDirectoryName(openFileDialog.FileName);

            MainController.Instance.ImportSurface(openFileDialog.FileName);
        }

        /// <summary>
        /// Called when [import surface can execute].
        /// </summary>
        public void OnImportSurfaceCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CurrentApplicationView.Id == ViewIdentifier.SurfaceConfigurator;
        }

        /// <summary>
        /// Called when [import surface online executed].
        /// </summary>
        public void OnImportOnlineSurfaceExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MainController.Instance.ImportOnlineSurface();
        }

        /// <summary>
        /// Called when [import online surface can execute].
        /// </summary>
        public void OnImportOnlineSurfaceCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.CurrentApplicationView.Id != ViewIdentifier.SurfaceConfigurator)
            {
                e.CanExecute = false;
                return;
            }

            if (!(this.CurrentApplicationView.LeftPaneContent is NetworkPanelOverviewView))
            {
                e.CanExecute = false;
                return;
            }

            var networkPanelOverviewView = (NetworkPanelOverviewView)this.CurrentApplicationView.LeftPaneContent;
            if (networkPanelOverviewView.NetworkConfigurations.Any(n => n.IsOnline && n.IsAuthenticated))
            {
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// Called when [export surface executed].
        /// </summary>
        public void OnExportSurfaceExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var saveFileDialog = new SaveFileDialog
            {
                Filter = "Surface files (*.lsc)|*.lsc|All files (*.*)|*.*",
            };

            var dialogResult = saveFileDialog.ShowDialog();
            if (dialogResult == null || dialogResult.Value == false)
            {
                return;
            }

            MainController.Instance.ExportSurface(Path.GetDirectoryName(saveFileDialog.FileName), Path.GetFileNameWithoutExtension(saveFileDialog.SafeFileName));
        }

        /// <summary>
        /// Called when [export surface can execute].
        /// </summary>
        public void OnExportSurfaceCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CurrentApplicationView.Id == ViewIdentifier.SurfaceConfigurator;
        }

        /// <summary>
        /// Called when [undo executed].
        /// </summary>
        public void OnUndoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            switch (this.CurrentApplicationView.Id)
            {
                case ViewIdentifier.ContentManager:
                    MainController.Instance.UndoPlaylistEditor();
                    break;
                case ViewIdentifier.SurfaceConfigurator:
                    MainController.Instance.UndoSurfaceConfigurator();
                    break;
            }
        }

        /// <summary>
        /// Called when [redo executed].
        /// </summary>
        public void OnRedoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            switch (this.CurrentApplicationView.Id)
            {
                case ViewIdentifier.ContentManager:
                    MainController.Instance.RedoPlaylistEditor();
                    break;
                case ViewIdentifier.SurfaceConfigurator:
                    MainController.Instance.RedoSurfaceConfigurator();
                    break;
            }
        }

        private void ChangeApplicationView(ViewIdentifier id)
        {
            // Get the application view that has the specified ViewIdentifier.
            var applicationView = this.ApplicationViews.Where(view => view.Id == id).FirstOrDefault();
            if (applicationView == null)
            {
                // No view that has the specified ViewIdentifier was found.
                return;
            }

            this.ActivateTransition(new FadeTransition());

            // Set the current application view, which is shown to the user.
            this.CurrentApplicationView = applicationView;
        }

        private void ActivateTransition(Telerik.Windows.Controls.TransitionControl.TransitionProvider transition)
        {
            this.fillPaneTransitionControl.Transition = transition;
            this.bottomPaneTransitionControl.Transition = transition;
        }
    }
}
