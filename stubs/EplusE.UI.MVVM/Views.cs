// Stand-in for the WPF part of EplusE.UI.MVVM: the main window that shows the current view model's
// view, the base of the views, and the dispatcher helper.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace EplusE.UI.MVVM
{
    public class WindowBase : Window
    {
        private readonly bool _BindTitle;

        /// <summary>
        /// pBindTitle binds the window title to the current view model's Name; pSizeToContent
        /// sizes the window to its view.
        /// </summary>
        public WindowBase(bool pBindTitle, bool pSizeToContent)
        {
            _BindTitle = pBindTitle;
            if (pSizeToContent) SizeToContent = SizeToContent.WidthAndHeight;
            ViewModelLocatorBase.CurVMChanged += ShowView;
        }

        protected override void OnClosed(EventArgs e)
        {
            ViewModelLocatorBase.CurVMChanged -= ShowView;
            base.OnClosed(e);
        }

        /// <summary>
        /// Shows the view named after the view model: EEHx.ViewModels.XxxVM gets EEHx.Views.XxxView.
        /// </summary>
        private void ShowView(ViewModelBase oldVM, ViewModelBase vm)
        {
            if (oldVM != null) oldVM.OnViewUnloading();

            string viewName = vm.GetType().FullName.Replace(".ViewModels.", ".Views.");
            viewName = viewName.Substring(0, viewName.Length - "VM".Length) + "View";
            FrameworkElement view = (FrameworkElement)Activator.CreateInstance(vm.GetType().Assembly.GetType(viewName, true));

            view.DataContext = vm;
            vm.TheView = view;
            vm.OnViewLoading();
            Content = view;
            if (_BindTitle) SetBinding(TitleProperty, new Binding("Name") { Source = vm });
            vm.OnViewLoaded();
        }
    }

    public class UserControlBase : UserControl
    {
    }
}

namespace EplusE.UI.MVVM.Threading
{
    public static class DispatcherHelper
    {
        public static void RunAsync(Action action, DispatcherPriority priority)
        {
            Application.Current.Dispatcher.BeginInvoke(action, priority);
        }
    }
}
