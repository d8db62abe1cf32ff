using System.Windows.Controls;

namespace DalnoVel.Views.Pages
{
    /// <summary>
    /// Interaction logic for XmViewConvertMapPage.xaml
    /// </summary>
    public partial class XmViewConvertMapPage : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the page from its XAML. The page has no handlers of its own.
        /// </summary>
        public XmViewConvertMapPage()
        {
            InitializeComponent();
        }
    }
}
