/*
 * Host window whose contentControl receives the page chosen by MainWindowViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlneZo.SetupUI
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
