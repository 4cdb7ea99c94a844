// Stand-in for EplusE.UI.MVVM: view models, commands and the view-model locator that EEHx builds
// on. No WPF type stands in a field or signature here, so the view models load without WPF.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using EplusE.UI.Helpers;

namespace EplusE.UI.MVVM
{
    public class ViewModelBase : INPBase
    {
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { Set(ref _Name, value); }
        }

        public string ScreenTitle { get; private set; }

        /// <summary>
        /// The view that shows this view model, set by the window or dialog that shows it.
        /// </summary>
        public object TheView { get; set; }

        public ViewModelBase(string name, string screenTitle = null)
        {
            _Name = name;
            ScreenTitle = screenTitle;
        }

        /// <summary>
        /// Like Set, and also notifies each name in alsoChanged when the value changed, or always
        /// when alwaysNotify is set.
        /// </summary>
        protected bool Set<T>(ref T field, T value, string propertyName, bool alwaysNotify, params string[] alsoChanged)
        {
            bool changed = Set(ref field, value, propertyName);
            if (!changed && alwaysNotify) NotifyPropertyChanged(propertyName);
            if (changed || alwaysNotify)
            {
                foreach (string name in alsoChanged) NotifyPropertyChanged(name);
            }
            return changed;
        }

        /// <summary>
        /// Called before the view is shown.
        /// </summary>
        public virtual void OnViewLoading()
        {
        }

        /// <summary>
        /// Called once the view is shown.
        /// </summary>
        public virtual void OnViewLoaded()
        {
        }

        /// <summary>
        /// Called when another view takes the place of this one.
        /// </summary>
        public virtual void OnViewUnloading()
        {
        }
    }

    public class ScreenVM : ViewModelBase
    {
        public ScreenVM(string name, string screenTitle = null)
            : base(name, screenTitle)
        {
        }
    }

    /// <summary>
    /// View model of a modal dialog: the dialog closes when DlgResult is set.
    /// </summary>
    public class DialogVM : ViewModelBase
    {
        private bool? _DlgResult;
        public bool? DlgResult
        {
            get { return _DlgResult; }
            set { Set(ref _DlgResult, value); }
        }

        public RelayCommand OKCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }

        public DialogVM(string name, string screenTitle = null)
            : base(name, screenTitle)
        {
            OKCommand = new RelayCommand("OK", HandleOK, HandleOKCanExecute);
            CancelCommand = new RelayCommand("Cancel", obj => DlgResult = false);
        }

        protected virtual void HandleOK(object obj)
        {
            DlgResult = true;
        }

        protected virtual bool HandleOKCanExecute(object arg)
        {
            return true;
        }
    }

    /// <summary>
    /// A command with a title for the button that shows it. WPF asks CanExecute again after each
    /// input (CommandManager.RequerySuggested).
    /// </summary>
    public class RelayCommand : INPBase, ICommand
    {
        private readonly Action<object> _Execute;
        private readonly Func<object, bool> _CanExecute;

        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { Set(ref _Title, value); }
        }

        public RelayCommand(string title, Action<object> execute, Func<object, bool> canExecute = null)
        {
            _Title = title;
            _Execute = execute;
            _CanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _CanExecute == null || _CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _Execute(parameter);
        }
    }

    public static class ViewOrModel
    {
        /// <summary>
        /// Each value is the position of its view model in the order the locator added them.
        /// </summary>
        public enum EnumViews
        {
            StartView
        }
    }

    /// <summary>
    /// Holds the program's screen view models and the current one; WindowBase shows its view.
    /// </summary>
    public class ViewModelLocatorBase
    {
        private static readonly List<ViewModelBase> _VMs = new List<ViewModelBase>();
        private static ViewModelBase _CurVM;

        /// <summary>
        /// Raised with the previous and the new current view model.
        /// </summary>
        public static event Action<ViewModelBase, ViewModelBase> CurVMChanged;

        public static void Initialize()
        {
            _VMs.Clear();
            _CurVM = null;
        }

        public ViewModelBase CurVM
        {
            get { return _CurVM; }
        }

        public void AddVM(ViewModelBase vm, bool makeCurrent)
        {
            _VMs.Add(vm);
            if (makeCurrent) SetCurVM(vm);
        }

        public void SwitchToView(ViewOrModel.EnumViews view)
        {
            SetCurVM(_VMs[(int)view]);
        }

        private static void SetCurVM(ViewModelBase vm)
        {
            if (vm == _CurVM) return;

            ViewModelBase oldVM = _CurVM;
            _CurVM = vm;
            CurVMChanged?.Invoke(oldVM, vm);
        }
    }
}
