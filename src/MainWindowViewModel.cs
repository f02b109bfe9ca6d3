/*
 * View model of the main window that decides which page fills its content control. The caller sets
 * CurrentPage before the window loads. When Loaded fires, Element_Loaded builds the matching view
 * and gives it a view model that shares the same bootstrapper application. The ask page closes the
 * window with a dialog result, the language page gets a callback that hides the window, and the
 * progress page is set up for an uninstall.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;
using AlneZo.SetupUI.Properties;
using AlneZo.SetupUI.Utils;
using AlneZo.SetupUI.Views;

namespace AlneZo.SetupUI
{
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Pairs a culture with a code string; its text form is the culture's native name, so
        /// Culture must be set before it is displayed.
        /// </summary>
        public class CultureEx
        {
            public CultureInfo Culture { get; set; }
            public string MixTranCode { get; set; }

            public override string ToString()
            {
                return Culture.NativeName;
            }
        }

        public enum ContentPageEnum
        {
            None,
            SelectLanguageView,
            AskView,
            ProgressView,
        }

        private Visibility showLanguageWindow;
        public Visibility ShowLanguageWindow
        {
            get => showLanguageWindow;
            // Raises a change notification on every set, even when the value is the same.
            set
            {
                showLanguageWindow = value;
                OnPropertyChanged(nameof(ShowLanguageWindow));
            }
        }

        private ContentPageEnum _currentPage;
        public ContentPageEnum CurrentPage
        {
            get => _currentPage;
            set
            {
                if (_currentPage == value)
                    return;

                _currentPage = value;
                OnPropertyChanged(nameof(CurrentPage));
            }
        }

        public MainWindowViewModel(FrameworkElement element, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication bootstrapperApplication) :
            base(element, bootstrapperApplication)
        {
        }

        /// <summary>
        /// Only the page set before the window loads is built; None, the initial value, leaves the
        /// content empty, and a later change to CurrentPage builds nothing.
        /// </summary>
        protected override void Element_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = this.View as MainWindow;

            switch (CurrentPage)
            {
                case ContentPageEnum.SelectLanguageView:
                    NavigateSelectLanguageView(mainWindow);
                    break;
                case ContentPageEnum.AskView:
                    NavigateUninstallView(mainWindow);
                    break;
                case ContentPageEnum.ProgressView:
                    NavigateProgressView(mainWindow);
                    break;
                default:
                    break;
            }
        }

        private void NavigateProgressView(MainWindow window)
        {
            var progressView = new ProgressView();
            // The progress page is set up for an uninstall, and its view model subscribes to the
            // engine's progress events.
            progressView.DataContext = new ProgressViewModel(progressView, BootstrapperApplication)
            {
                Title = Resources.UnstallingContent,
                Action = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall,
            };
            window.contentControl.Content = progressView;
        }

        private void NavigateSelectLanguageView(MainWindow window)
        {
            var selectLanguageView = new SelectLanguageView();
            // The language page gets a callback that hides this window rather than closing it.
            selectLanguageView.DataContext = new SelectLanguageViewModel(selectLanguageView, BootstrapperApplication, () => { window.Hide(); });
            window.contentControl.Content = selectLanguageView;
        }

        private void NavigateUninstallView(MainWindow window)
        {
            var askView = new AskView();
            // Both buttons set DialogResult, which WPF allows only on a window opened with
            // ShowDialog; OK makes ShowDialog return true and Cancel false.
            askView.DataContext = new AskViewModel(askView, BootstrapperApplication)
            {
                Title = Resources.UnistallViewAsk2,
                CancelClickCommand = new DelegateCommand((args) => { window.DialogResult = false; window.Close(); }, (args) => true),
                OkClickCommand = new DelegateCommand((args) => { window.DialogResult = true; window.Close(); }, (args) => true)
            };
            window.contentControl.Content = askView;
        }
    }
}
