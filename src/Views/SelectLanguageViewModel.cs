/*
 * View model of the language page. It offers a fixed list of five cultures and preselects the one
 * whose language matches the current culture. On install it writes the chosen entry's code into
 * the host window's Tag and closes the window with a true result, which Program reads after
 * ShowDialog. Changing the selection also switches the thread culture and tells every view model
 * to refresh MulitLang.
 */
using AlneZo.SetupUI.Utils;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace AlneZo.SetupUI.Views
{
    public class SelectLanguageViewModel : ViewModelBase
    {
        public class CultureEx
        {
            private CultureInfo culture;

            public CultureInfo Culture
            {
                get => culture;
                set
                {
                    culture = value;
                    // The flag is fixed when Culture is set, by comparing two-letter language
                    // names with the culture current at that moment; en-US and en-GB both match
                    // en.
                    IsSystenLanguage = Culture.TwoLetterISOLanguageName == CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                }
            }

            public bool IsSystenLanguage { get; private set; }

            public string MixTranCode { get; set; }

            public override string ToString()
            {
                return Culture.NativeName + (IsSystenLanguage ? " (System Language)" : "");
            }
        }

        public DelegateCommand InstallCommand
        {
            // A new command is built on every read of this property.
            get
            {
                return new DelegateCommand((arg) =>
                {
                    var window = Window.GetWindow(View);
                    // Setting DialogResult closes the dialog, and Tag carries the selected code
                    // back to Program.
                    window.Tag = SelectedLanguage.MixTranCode;
                    window.DialogResult = true;
                }, (arg) => true);
            }
        }

        public DelegateCommand CancelCommand
        {
            get 
            { 
                return new DelegateCommand((arg) =>
                {
                    Window.GetWindow(View).DialogResult= false;
                }, (arg) => true); 
            }
        }

        Action hideWindowAction;

        /// <summary>
        /// Static, so each entry's IsSystenLanguage reflects the culture that was current when the
        /// type was first used.
        /// </summary>
        static IEnumerable<CultureEx> Languages = new List<CultureEx>()
        {
            new CultureEx(){ Culture=new System.Globalization.CultureInfo("en"),MixTranCode=":1033"},
            new CultureEx(){ Culture=new System.Globalization.CultureInfo("bn"),MixTranCode=":69"},
            new CultureEx(){ Culture=new System.Globalization.CultureInfo("hi"),MixTranCode=":1081"},
            new CultureEx(){ Culture=new System.Globalization.CultureInfo("ar"),MixTranCode=":1025"},
            new CultureEx(){ Culture=new System.Globalization.CultureInfo("ru"),MixTranCode=":1049"},
        };

        public IEnumerable<CultureEx> LanguageItems => Languages;

        CultureEx selectedLanguage = Languages.Any(n => n.IsSystenLanguage) ? Languages.First(n => n.IsSystenLanguage): Languages.First();
        public CultureEx SelectedLanguage
        {
            get => selectedLanguage;
            set
            {
                selectedLanguage = value;
                // Dispatcher.CurrentDispatcher belongs to the calling thread, so this sets that
                // thread's culture; a null value throws here.
                Dispatcher.CurrentDispatcher.Thread.CurrentCulture = selectedLanguage.Culture;

                OnPropertyChanged(nameof(SelectedLanguage));

                // Every view model, this one included, re-announces MulitLang after the culture
                // change.
                InvokeUpdateMulitLang();
            }
        }


        public SelectLanguageViewModel(FrameworkElement element,BootstrapperApplication bootstrapperApplication, Action hideWindowAction):
            base(element,  bootstrapperApplication)
        {
            Init();

            // Without a bootstrapper application the hide callback is not stored.
            if (bootstrapperApplication == null)
                return;
            this.hideWindowAction = hideWindowAction;
        }

        private void Init()
        {
            // Matches again at construction time. For example, ru-RU gives ru and selects the
            // Russian entry; de-DE matches nothing and keeps the field's fallback, which is the
            // first entry, en.
            var culture = Languages.FirstOrDefault(n => n.Culture.TwoLetterISOLanguageName == CultureInfo.CurrentCulture.TwoLetterISOLanguageName);

            selectedLanguage = culture != null ? culture : selectedLanguage;
        }
    }
}
