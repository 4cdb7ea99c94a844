/*
 * Test window that binds to itself and shows TestDT, the time it was created; both are set before
 * InitializeComponent.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace EEHx
{
  using System.IO.Ports;
  using System.Windows.Threading;

  /// <summary>
  /// Interaction logic for TestWindow.xaml
  /// </summary>
  public partial class TestWindow : Window
  {
    public DateTime TestDT { get; set; }

    public TestWindow()
    {
      this.DataContext = this;
      TestDT = DateTime.Now;
      InitializeComponent();
    }
  }
}
