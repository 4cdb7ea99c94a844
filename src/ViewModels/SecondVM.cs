using System.Windows;

using System.Diagnostics;


using EplusE;
using EplusE.UI.MVVM;
using EplusE.UI.WPFHelpers;
using EplusE.UI.WPFControls.Dialogs;

namespace EEHx.ViewModels
  {
  /// <summary>
  /// Screen view model whose lifecycle overrides only trace the event and then defer to ScreenVM.
  /// </summary>
  public class SecondVM : ScreenVM
    {
    /// <summary>
    /// Parameterless constructor used by the designer; it supplies fixed design-time name and
    /// title.
    /// </summary>
    public SecondVM()
      : this("SecondVM", "SecondVM Design")
      {
      }
    public SecondVM(string name, string screenTitle = null)
      : base(name, screenTitle)
      {
      }

    /// <summary>
    /// Is called before the linked view is set to visible
    /// </summary>
    public override void OnViewLoading()
      {
      Trace.TraceInformation("SecondVM - OnViewLoading()");

      // Each override calls the base after tracing, so any base behaviour still runs on every
      // lifecycle step.
      base.OnViewLoading();
      }

    /// <summary>
    /// gets called when the view shows up on the screen
    /// </summary>
    public override void OnViewLoaded()
      {
      Trace.TraceInformation("SecondVM - OnViewLoaded()");

      base.OnViewLoaded();
      }

    /// <summary>
    /// gets called if the view unloads from the screen
    /// </summary>
    public override void OnViewUnloading()
      {
      Trace.TraceInformation("SecondVM - OnViewUnloading()");

      base.OnViewUnloading();
      }
    }
  }
