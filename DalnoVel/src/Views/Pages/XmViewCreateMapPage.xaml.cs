using System.Windows.Controls;

namespace DalnoVel.Views.Pages
{
    /// <summary>
    /// Interaction logic for XmViewCreateMapPage.xaml
    /// </summary>
    public partial class XmViewCreateMapPage : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the page from its XAML. The page has no handlers of its own.
        /// </summary>
        public XmViewCreateMapPage()
        {
            InitializeComponent();
        }
    }
}
