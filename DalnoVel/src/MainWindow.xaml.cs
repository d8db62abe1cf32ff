using System.Windows;
using DalnoVel.ViewModels;

namespace DalnoVel
{
    /// <summary>
    /// The wizard's window; its DataContext is the wizard host, and App.xaml's data templates show
    /// each page view model in its view.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new XmViewModelWizardMain();
        }
    }
}
