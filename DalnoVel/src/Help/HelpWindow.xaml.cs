/*
 * Shows one help page in a window, with its items in the list view and its title in the text
 * block.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalnoVel.Help
{
    /// <summary>
    /// Interaction logic for HelpWindow.xaml
    /// </summary>
    public partial class HelpWindow : Window
    {

        public HelpWindow(HelpPage hp)
        {
            InitializeComponent();
            this.lvhelp.ItemsSource = hp.HelpItems;
            tbtitle.Text = hp.Title;
        }
    }

}
