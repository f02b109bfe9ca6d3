using System.Windows;
using System.Windows.Controls;

namespace AlneZo.SetupUI.Views
{
    /// <summary>
    /// Interaction logic for ProgressView.xaml
    /// </summary>
    public partial class ProgressView : UserControl
    {
        public ProgressView()
        {
            // The bar runs from 0 to 100 and binds Progress one-way.
            InitializeComponent();
        }
    }
}
