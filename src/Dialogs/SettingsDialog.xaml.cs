using System.Windows;

namespace EEHx.Dialogs
{
    /// <summary>
    /// Interaction logic for SettingsDialog.xaml
    /// </summary>
    public partial class SettingsDialog : EplusE.UI.WPFControls.Dialogs.DialogBase
    {
        /// <summary>
        /// The DataContext is the locator's SettingsDVM, bound in the XAML.
        /// </summary>
        public SettingsDialog()
        {
            InitializeComponent();
        }
    }
}
