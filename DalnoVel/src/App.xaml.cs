using System.Windows;

namespace DalnoVel
{
    /// <summary>
    /// The program: its resources are in App.xaml, and it opens MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
