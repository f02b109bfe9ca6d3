/*
 * Application object whose constructor loads what App.xaml declares.
 */
using System.Windows;

namespace AlneZo.SetupUI
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }
    }
}
