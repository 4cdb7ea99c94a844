// Stand-in for EplusE.UI.WPFHelpers: the application base with its error hook and UI-thread
// helpers, the locator holder, single instance, message boxes and design-time detection.
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using EplusE.UI.MVVM;

namespace EplusE.UI.WPFHelpers
{
    public class BaseApp : Application
    {
        public BaseApp()
        {
            DispatcherUnhandledException += (sender, e) => { e.Handled = HandleError(e.Exception); };
        }

        /// <summary>
        /// Called for each unhandled exception on the UI thread; true when it is handled.
        /// </summary>
        protected virtual bool HandleError(Exception ex)
        {
            return false;
        }

        /// <summary>
        /// Runs the action now on the UI thread, or queues it there from another thread.
        /// </summary>
        public static void CheckBeginInvokeOnUI(Action action)
        {
            if (Current.Dispatcher.CheckAccess()) action();
            else Current.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it.
        /// </summary>
        public static void CheckInvokeOnUI(Action action)
        {
            if (Current.Dispatcher.CheckAccess()) action();
            else Current.Dispatcher.Invoke(action);
        }
    }

    public class RootStrapperBase
    {
        protected static ViewModelLocatorBase _Locator;
        protected static readonly object _LockObject = new object();
    }

    public static class WpfSingleInstance
    {
        private static Mutex _Mutex;

        /// <summary>
        /// Ends this process when another instance of the named application runs.
        /// </summary>
        public static void Make(string name, Application app)
        {
            bool createdNew;
            _Mutex = new Mutex(true, "Local\\" + name, out createdNew);
            if (!createdNew) Environment.Exit(0);
        }
    }

    public static class MBoxManager
    {
        public static void ShowError(string message)
        {
            MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static bool AskYesNo(string message, string caption)
        {
            return MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }
    }

    public static class DesignTimeHelpers
    {
        public static bool IsDesignTime
        {
            get { return DesignerProperties.GetIsInDesignMode(new DependencyObject()); }
        }
    }
}
