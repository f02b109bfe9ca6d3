/*
 * Base for the view models: keeps the bootstrapper application and the view, records the native
 * window handle once the view loads, and raises property change notifications. A static event lets
 * any caller make every constructed view model re-announce its MulitLang property.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using AlneZo.SetupUI.Helpers;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace AlneZo.SetupUI
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public static event EventHandler MulitLangChanged;

        protected BootstrapperApplication BootstrapperApplication;

        protected FrameworkElement View { get; set; }

        protected IntPtr ViewHandle { get; private set; }

        /// <summary>
        /// Sends a null sender and null arguments; the subscribers ignore both.
        /// </summary>
        public static void InvokeUpdateMulitLang()
        {
            MulitLangChanged?.Invoke(null, null);
        }

        public MulitLangHelper MulitLang { get; set; } = new MulitLangHelper();

        protected ViewModelBase(FrameworkElement element, BootstrapperApplication bootstrapperapplication)
        {
            BootstrapperApplication = bootstrapperapplication;

            this.View = element;
            // Loaded is hooked here, so a view model must be created before its view loads for
            // Element_Loaded to run.
            element.Loaded += this.Element_Loaded;
            MulitLangChanged += (s, e) => { OnPropertyChanged(nameof(MulitLang)); };
        }

        protected virtual void Element_Loaded(object sender, RoutedEventArgs e)
        {
            // Handle of the window that contains the view; an override that does not call this
            // leaves it at zero.
            this.ViewHandle = new WindowInteropHelper(Window.GetWindow(sender as FrameworkElement)).Handle;
        }

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
