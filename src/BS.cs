using System;
using System.Linq;
using EplusE.UI.MVVM;
using EplusE.UI.Helpers;
using System.Windows.Threading;
using System.Windows;

namespace EEHx
{
  using EplusE.UI.WPFHelpers;
  using EEHxComm;
  using EEHx.ViewModels;

  // singleton factory containing locator
  public class BS : RootStrapperBase
  {
    public VMLocator Locator
    {
      get { return StaticLocator; }
    }

    #region locator, singleton access and initialization

    /// <summary>
    /// The null check is repeated inside the lock so two threads cannot create two locators. If
    /// _Locator holds another type, it is kept and null is returned.
    /// </summary>
    public static VMLocator StaticLocator
    {
      get
      {
        if ((_Locator == null) || (!(_Locator is VMLocator)))
        {
          lock (_LockObject)
          {
            // always assure that Locator was initialized
            if (_Locator == null)
            {
              _Locator = new VMLocator();
            }
          }
        }

        return _Locator as VMLocator;
      }
    }

    /// <summary>
    /// The base locator must be initialized before StaticLocator.Init.
    /// </summary>
    public static void Initialize()
    {
      // initialize main locator
      ViewModelLocatorBase.Initialize();

      // the only thing to do here is to
      // initialize value provider for ViewModelLocatorBase
      // which we have taken from EplusE.UI.MVVM.ViewModelLocatorBase
      StaticLocator.Init();
    }

    #endregion // locator


    public static void DisplayError(string message, Exception ex)
    {
      MBoxManager.ShowError(message ?? ex.Message);
    }




  }
}
