using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace EEHx
{
  using System.Windows.Markup;
  using EplusE;
  using EplusE.UI.WPFHelpers;
  using EplusE.UI.MVVM;

  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : BaseApp
  {
    private string _AppName; 
    public string AppName
    {
      get { return _AppName; }
    }


    private string _AppInfo;
    public string AppInfo
    {
      get { return _AppInfo; }
    }


    public static App Instance
    {
      get { return Application.Current as App; }
    }


    public App()
    {
      // enables ConfigurationManager.AppSettings[] call
      AppSettings.ProviderNeeded += () => { return new AppSettingsFromConfigurationManager(); };
    }

    /// <summary>
    /// Logs before handing the exception to BS.DisplayError. Returns true for every exception.
    /// </summary>
    protected override bool HandleError(Exception ex)
    {
      FileLogger.Log(ex);

      // show dialog
      BS.DisplayError(null, ex);

      return true;
    }

    protected override void OnStartup(StartupEventArgs e)
    {

      _AppName = AppHelper.GetAppName();
      _AppInfo = AppHelper.GetAppVersionString("V", 2);

      #region WPF-Language
      // WPF: set language for UI
      FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
        new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
      #endregion WPF-Language

      #region ensure single instance

      // ensure single instance
      WpfSingleInstance.Make(AppHelper.GetAppName(), this);

      #endregion

      // this him automatically on timing for setup/package build on buildhost!
      Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

      // call back-end
      base.OnStartup(e);
    }

    /// <summary>
    /// Startup handler wired in App.xaml. BS.Initialize must precede creating MainWindow.
    /// </summary>
    void ApplicationStart(object sender, StartupEventArgs e)
    {
      // initialize locator factory as early as possible!
      BS.Initialize();

      // show shell
      var shell = new MainWindow();
      // also reset ShutdownMode
      Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
      Application.Current.MainWindow = shell;
      shell.ShowActivated = true;
      // Handlers are attached before Show so that Loaded is not missed.
      shell.Loaded += MainWindow_Loaded;
      shell.Closing += MainWindow_Closing;
      shell.Show();
    }

    void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {
      (sender as MainWindow).Loaded -= MainWindow_Loaded;

      // set view to Start as early as possible
      Dispatcher.BeginInvoke(new Action(
        () =>
        {
          // Background priority runs this after layout and input, and the handler removal above
          // makes it run once.
          BS.StaticLocator.SwitchToView(ViewOrModel.EnumViews.StartView);
          Application.Current.MainWindow.Activate();
        }), System.Windows.Threading.DispatcherPriority.Background); // idle (passiv on startup)
    }

    /// <summary>
    /// Only a MeasurementVM is asked whether closing is allowed; other views close directly.
    /// Handlers are removed only when the close goes ahead.
    /// </summary>
    void MainWindow_Closing(object sender, CancelEventArgs e)
    {

      EEHx.ViewModels.MeasurementVM mvm = BS.StaticLocator.CurVM as ViewModels.MeasurementVM;

      if ((mvm != null) && (!mvm.AskClosing()))
      {
        e.Cancel = true;
      }
      else
      {
        (sender as MainWindow).Closing -= MainWindow_Closing;
        // set global ShutdownMode anounced
        AppHelper.SetIsShuttingDown();
      }
    }
  }
}
