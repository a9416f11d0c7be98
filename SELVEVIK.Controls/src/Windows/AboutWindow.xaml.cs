using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;

namespace SELVEVIK.Controls.Windows
{
  public partial class AboutWindow
  {
    public static readonly DependencyProperty ProductNameProperty = DependencyProperty.Register("ProductName", typeof(string), typeof(AboutWindow), new UIPropertyMetadata(string.Empty));
    public string ProductName
    {
      get { return (string)GetValue(ProductNameProperty); }
      set { SetValue(ProductNameProperty, value); }
    }

    public static readonly DependencyProperty ProductMajorProperty = DependencyProperty.Register("ProductMajor", typeof(int), typeof(AboutWindow), new UIPropertyMetadata(default(int)));
    public int ProductMajor
    {
      get { return (int)GetValue(ProductMajorProperty); }
      set { SetValue(ProductMajorProperty, value); }
    }

    public static readonly DependencyProperty ProductMinorProperty = DependencyProperty.Register("ProductMinor", typeof(int), typeof(AboutWindow), new UIPropertyMetadata(default(int)));
    public int ProductMinor
    {
      get { return (int)GetValue(ProductMinorProperty); }
      set { SetValue(ProductMinorProperty, value); }
    }

    public static readonly DependencyProperty ProductBuildProperty = DependencyProperty.Register("ProductBuild", typeof(int), typeof(AboutWindow), new UIPropertyMetadata(default(int)));
    public int ProductBuild
    {
      get { return (int)GetValue(ProductBuildProperty); }
      set { SetValue(ProductBuildProperty, value); }
    }

    public static readonly DependencyProperty ProductRevisionProperty = DependencyProperty.Register("ProductRevision", typeof(int), typeof(AboutWindow), new UIPropertyMetadata(default(int)));
    public int ProductRevision
    {
      get { return (int)GetValue(ProductRevisionProperty); }
      set { SetValue(ProductRevisionProperty, value); }
    }

    public static readonly DependencyProperty CopyrightProperty = DependencyProperty.Register("Copyright", typeof(string), typeof(AboutWindow), new UIPropertyMetadata(string.Empty));
    public string Copyright
    {
      get { return (string)GetValue(CopyrightProperty); }
      set { SetValue(CopyrightProperty, value); }
    }

    /// <summary>
    /// This default is shown only until UpdateInformation overwrites it with the file's product
    /// version.
    /// </summary>
    public static readonly DependencyProperty InformationalVersionProperty = DependencyProperty.Register("InformationalVersion", typeof(string), typeof(AboutWindow),
                                                                                                          new PropertyMetadata("development-build"));

    public string InformationalVersion
    {
      get { return (string)GetValue(InformationalVersionProperty); }
      set { SetValue(InformationalVersionProperty, value); }
    }

    public AboutWindow()
    {
      InitializeComponent();
      UpdateInformation();
    }

    private void UpdateInformation()
    {
      ProductName = "Content Manager";
      // Major, Minor, Build and Revision are stored in separate properties so the XAML can format
      // them individually.
      var version = GetApplicationVersion();
      ProductRevision = version.Revision;
      ProductBuild = version.Build;
      ProductMajor = version.Major;
      ProductMinor = version.Minor;
      var fileVersion = GetApplicationFileVersionInfo();
      // For managed assemblies this is usually the informational version text, which may contain
      // labels that are not numbers, unlike the numeric Version above.
      InformationalVersion = fileVersion.ProductVersion;
      Copyright = fileVersion.LegalCopyright;
    }

    private static Version GetApplicationVersion()
    {
      // GetEntryAssembly returns null when the process was not started from a managed executable,
      // so the executing assembly is used instead.
      var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
      var assemblyName = assembly.GetName();
      return assemblyName.Version;
    }

    private static FileVersionInfo GetApplicationFileVersionInfo()
    {
      var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
      // Reads the Win32 version resource from the assembly file on disk, so this depends on
      // Location naming a real file.
      var fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
      return fileVersionInfo;
    }

    private void OnBtnOkClick(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void OnNavigationRequest(object sender, RequestNavigateEventArgs e)
    {
      try
      {
        // Handled is set only after a successful start. Any exception is swallowed, so a link that
        // fails to open leaves the window as it is.
        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
        e.Handled = true;
      }
      catch { }
    }

  }
}
