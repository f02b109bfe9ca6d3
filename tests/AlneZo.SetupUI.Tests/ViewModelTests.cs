/*
 * Tests parts of the setup UI apart from Burn: when DelegateCommand raises CanExecuteChanged, how
 * a language entry is labelled, and the strings read from the resources.
 */
using System;
using System.Globalization;
using System.Threading;
using AlneZo.SetupUI.Properties;
using AlneZo.SetupUI.Utils;
using AlneZo.SetupUI.Views;
using Xunit;

namespace AlneZo.SetupUI.Tests
{
    public class ViewModelTests
    {
        [Fact]
        public void DelegateCommandRaisesCanExecuteChangedOnlyWhenTheAnswerFlips()
        {
            bool allowed = true;
            object executed = null;
            var command = new DelegateCommand((arg) => { executed = arg; }, (arg) => allowed);
            int changes = 0;
            command.CanExecuteChanged += (s, e) => { changes++; };

            // The first CanExecute already counts as a change, so two calls that both return true
            // leave one event, not zero or two.
            Assert.True(command.CanExecute(null));
            Assert.True(command.CanExecute(null));
            Assert.Equal(1, changes);

            allowed = false;
            Assert.False(command.CanExecute(null));
            // The answer flips from true to false, which raises the second event.
            Assert.Equal(2, changes);

            command.Execute("arg");
            Assert.Equal("arg", executed);
        }

        [Fact]
        public void CultureExMarksOnlyTheCurrentCultureAsSystemLanguage()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            try
            {
                // CultureEx compares against the thread's current culture, which is set here and
                // restored in finally so other tests keep theirs.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("ru");
                var russian = new SelectLanguageViewModel.CultureEx() { Culture = new CultureInfo("ru") };
                var english = new SelectLanguageViewModel.CultureEx() { Culture = new CultureInfo("en") };

                Assert.Equal(russian.Culture.NativeName + " (System Language)", russian.ToString());
                Assert.Equal(english.Culture.NativeName, english.ToString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void ScreenStringsComeFromTheEmbeddedResources()
        {
            // ButtonInstall is shown by SelectLanguageView, UnstallingContent set by MainWindowViewModel.
            Assert.Equal("Install", Resources.ButtonInstall);
            // The expected values are the English texts, so this test assumes the English
            // resources are the ones read.
            Assert.Equal("Uninstalling Zaldato", Resources.UnstallingContent);
        }
    }
}
