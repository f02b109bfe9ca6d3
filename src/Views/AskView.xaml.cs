using System.Windows;
using System.Windows.Controls;

namespace AlneZo.SetupUI.Views
{
    /// <summary>
    /// Interaction logic for AskView.xaml
    /// </summary>
    public partial class AskView : UserControl
    {
        public AskView()
        {
            // Buttons run OkClickCommand and CancelClickCommand of the DataContext.
            InitializeComponent();
        }
    }
}
