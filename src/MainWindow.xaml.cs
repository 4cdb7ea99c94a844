/*
 * Main shell window; it only passes the fixed flags true and false to WindowBase and loads its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;


namespace EEHx
{
  using EplusE.UI.MVVM;
  using EEHx.ViewModels;

  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : WindowBase
  {
    public MainWindow()
      : base(true, false)
    {
      InitializeComponent();
    }
  }
}
