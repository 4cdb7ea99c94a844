/*
 * Backs a CSV settings dialog. InitForDialog must be called first to set the device and the
 * settings instance. That instance's PropertyChanged event rebuilds the CSVSample preview. Six
 * commands each write one preset into the field separator, decimal separator or date format, which
 * rebuilds the preview again. OK is enabled only when a view is attached and passes validation,
 * and accepting detaches the preview handler and sets the dialog result.
 */
using System.Windows;


using EplusE.UI.MVVM;
using EplusE.UI.WPFControls;
using EEHxComm;

namespace EEHx.ViewModels
  {
  public class SettingsDVM : DialogVM
    {
    /// <summary>
    /// Created with no settings in the constructor; InitForDialog assigns Settings before any
    /// sample is generated.
    /// </summary>
    private CSVGenerator _CSVGen = null;
    private EEHxDevice _Device = null;
    private string _CSVSample = null;
    public string CSVSample
      {
      get { return _CSVSample; }
      private set { Set(ref _CSVSample, value);}
      }
    private RelayCommand _SetTabCommand;
    public RelayCommand SetTabCommand
      {
      get {return _SetTabCommand;}
      }
    private RelayCommand _SetSemicolonCommand;
    public RelayCommand SetSemicolonCommand
      {
      get {return _SetSemicolonCommand;}
      }
    private RelayCommand _SetDecimalLocalCommand;
    public RelayCommand SetDecimalLocalCommand
      {
      get {return _SetDecimalLocalCommand;}
      }
    private RelayCommand _SetDecimalENCommand;
    public RelayCommand SetDecimalENCommand
      {
      get {return _SetDecimalENCommand;}
      }
    private RelayCommand _SetDateLocalCommand;
    public RelayCommand SetDateLocalCommand
      {
      get {return _SetDateLocalCommand;}
      }
    private RelayCommand _SetDateENCommand;
    public RelayCommand SetDateENCommand
      {
      get {return _SetDateENCommand;}
      }

    /// <summary>
    /// Null until InitForDialog runs, so the command handlers and HandleOK depend on that call
    /// having happened.
    /// </summary>
    private CSVSettings _Settings;
    public CSVSettings Settings
      {
      get {return _Settings;}
      }


    public SettingsDVM()
      : this("SettingsDVM", "SettingsDVM Design")
      {
      }
    public SettingsDVM(string strName, string pScreenTitle = null)
      : base(strName, pScreenTitle)
      {
      _SetTabCommand = new RelayCommand("Tabulator (TAB)", HandleSetTAB);
      _SetSemicolonCommand = new RelayCommand("Semicolon (;)", HandleSetSemicolon);
      _SetDecimalLocalCommand = new RelayCommand("Local format", HandleSetDecimalLocal);
      _SetDecimalENCommand = new RelayCommand("English format", HandleSetDecimalEN);
      _SetDateLocalCommand = new RelayCommand("Local format", HandleSetDateLocal);
      _SetDateENCommand = new RelayCommand("English format", HandleSetDateEN);

      _CSVGen = new CSVGenerator(null);
      }

    private void HandleSetTAB(object obj)
      {
      _Settings.FieldSeparator = "TAB";
      }
    private void HandleSetSemicolon(object obj)
      {
      _Settings.FieldSeparator = CSVSettings.LocalFieldSeparator;
      }
    private void HandleSetDecimalLocal(object obj)
      {
      _Settings.DecimalSeparator = CSVSettings.LocalDecimalSeparator;
      }
    private void HandleSetDecimalEN(object obj)
      {
      _Settings.DecimalSeparator = CSVSettings.ENDecimalSeparator;
      }
    private void HandleSetDateLocal(object obj)
      {
      _Settings.DateFormatString = CSVSettings.LocalDateFormatString;
      }
    private void HandleSetDateEN(object obj)
      {
      _Settings.DateFormatString = CSVSettings.ENDateFormatString;
      }

    /// <summary>
    /// Regenerates the whole sample for any property name, so each separator or format change shows
    /// up in the preview.
    /// </summary>
    private void _Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
      CSVSample = _CSVGen.GenerateSample(_Device);
      }

    protected override bool HandleOKCanExecute(object arg)
      {
      // Before a view is attached there is nothing to validate, so OK stays disabled.
      if (TheView == null)
        return false;
      return ((DependencyObject)TheView).IsValid();
      }
    protected override void HandleOK(object obj)
      {
      // Unsubscribing here stops the preview from rebuilding after the dialog is accepted.
      _Settings.PropertyChanged -= _Settings_PropertyChanged;
      DlgResult = true;
      }

    /// <summary>
    /// The preview shows the columns of pDevice; with no device an empty EEHxDevice stands in.
    /// </summary>
    public void InitForDialog(CSVSettings pCSVSettings, EEHxDevice pDevice)
      {
      _Device = pDevice ?? new EEHxDevice();
      _Settings = CSVSettings.FromOtherInstance(pCSVSettings);
      // Subscribing before the first sample means later edits through the commands or bindings
      // refresh CSVSample.
      _Settings.PropertyChanged += _Settings_PropertyChanged;
      _CSVGen.Settings = _Settings;
      // Writes the backing field, not the CSVSample setter, so this first sample goes in without
      // going through Set.
      _CSVSample = _CSVGen.GenerateSample(_Device);
      }
    }
  }
