/*
 * Language selection page; its data context is a SelectLanguageViewModel set by the main window's
 * view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlneZo.SetupUI.Views
{
    /// <summary>
    /// Interaction logic for SelectLanguageView.xaml
    /// </summary>
    public partial class SelectLanguageView : UserControl
    {
        public SelectLanguageView()
        {
            InitializeComponent();
        }
    }
}
