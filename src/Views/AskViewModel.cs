/*
 * View model for a yes/no page that holds a title and two commands supplied by its creator.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Windows;
using AlneZo.SetupUI.Utils;

namespace AlneZo.SetupUI.Views
{
    public class AskViewModel : ViewModelBase
    {
        string title;
        /// <summary>
        /// Title and the commands raise no change notification, so they must be set before the view
        /// binds to them.
        /// </summary>
        public string Title
        {
            get => title;
            set => title = value;
        }

        public DelegateCommand OkClickCommand { get; set; }

        public DelegateCommand CancelClickCommand { get; set; }

        public AskViewModel(FrameworkElement element,BootstrapperApplication bootstrapperapplication):
            base(element,  bootstrapperapplication)
        {
            
        }

        
    }
}
