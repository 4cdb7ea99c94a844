/*
 * Supplies view models to the views. It holds a lazily built SettingsDVM and a list registered
 * through AddVM, filled with dummy screens at design time and a measurement screen at run time. It
 * also has helpers that show the folder picker and the settings dialog. ShowSettingsDialog drops
 * the cached SettingsDVM afterwards, so each dialog opening starts with a fresh instance.
 */
using System.Windows;

using EEHx.Dialogs;
using EEHxComm;

using EplusE.UI.MVVM;
using EplusE.UI.WPFHelpers;
using EplusE.UI.WPFControls.Dialogs;

namespace EEHx.ViewModels
  {
  public class VMLocator : ViewModelLocatorBase
    {
    private SettingsDVM _SettingsDVM = null;
    public SettingsDVM SettingsDVM
      {
      get
        {
        if (_SettingsDVM == null)
          _SettingsDVM = new SettingsDVM("Log Settings", "Change Log settings");
        return _SettingsDVM;
        }
      }

    public VMLocator()
      {
      // Only design time fills the list from the constructor; at run time Init has to be called
      // separately.
      if (DesignTimeHelpers.IsDesignTime)
        {
        Init();
        }
      }

    public void Init()
      {
      if (DesignTimeHelpers.IsDesignTime)
        {
        // put stuff here for the design mode, like setting fake values for testing

        // just a test ScreenVM
        AddVM(new DummyVM("Test", "The Test is here"), true);
        AddVM(new DummyVM("Test1", "The Test is here1"), false);
        AddVM(new DummyVM("Test2", "The Test is here2"), false);
        }
      else
        {
        // put stuff here for the normal run
        AddVM(new MeasurementVM("Messung"), false);
        }
      }

    public string SelectFolderDialog(string initialFolder = null)
      {
      var Dialog = new FolderSelectDialog();
      if (!string.IsNullOrWhiteSpace(initialFolder))
        {
        Dialog.InitialDirectory = initialFolder;
        }

      // Any result other than true, including null, leads to returning null.
      if (Dialog.ShowDlg() == true)
        {
        return Dialog.FolderName;
        }

      return null;
      }
    public CSVSettings ShowSettingsDialog(CSVSettings pSettings, EEHxDevice pDevice)
      {
      try
        {
        SettingsDVM.InitForDialog(CSVSettings.FromOtherInstance(pSettings), pDevice);
        if (new SettingsDialog().ShowDlg(null, false))
          {
          return CSVSettings.FromOtherInstance(SettingsDVM.Settings);
          }
        }
      finally
        {
        // Runs even when the dialog throws, so the next SettingsDVM access builds a new instance.
        _SettingsDVM = null;
        }

      return null;
      }

    #region dummies
    public class DummyVM : ScreenVM
      {
      public DummyVM(string pName, string pTitle) : base(pName, pTitle)
        {
        }
      }
    #endregion
    }
  }
