// Stand-in for EplusE.UI.WPFControls: the validation check of a dialog's bindings, the folder
// dialog and the base window of the modal dialogs.
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EplusE.UI.MVVM;

namespace EplusE.UI.WPFControls
{
    public static class ValidationExtensions
    {
        /// <summary>
        /// False while a binding of the element or of one below it in the logical tree has a
        /// validation error.
        /// </summary>
        public static bool IsValid(this DependencyObject obj)
        {
            return !Validation.GetHasError(obj)
                && LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>().All(IsValid);
        }
    }
}

namespace EplusE.UI.WPFControls.Dialogs
{
    public class FolderSelectDialog
    {
        public string InitialDirectory { get; set; }
        public string FolderName { get; private set; }

        public bool? ShowDlg()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = InitialDirectory })
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return false;

                FolderName = dialog.SelectedPath;
                return true;
            }
        }
    }

    /// <summary>
    /// A modal dialog whose DataContext is a DialogVM; it closes when the view model sets
    /// DlgResult.
    /// </summary>
    public class DialogBase : Window
    {
        public bool ShowDlg(Window owner, bool showInTaskbar)
        {
            DialogVM vm = (DialogVM)DataContext;
            PropertyChangedEventHandler close = (sender, e) =>
            {
                if (e.PropertyName == nameof(DialogVM.DlgResult) && vm.DlgResult != null) DialogResult = vm.DlgResult;
            };

            Owner = owner;
            ShowInTaskbar = showInTaskbar;
            vm.TheView = this;
            CommandManager.InvalidateRequerySuggested();
            vm.PropertyChanged += close;
            try
            {
                return ShowDialog() == true;
            }
            finally
            {
                vm.PropertyChanged -= close;
            }
        }
    }
}
