using System.Windows.Controls;

namespace DalnoVel.Views.Pages
{
    /// <summary>
    /// Interaction logic for XmViewStatusBox.xaml: the status box shared by the pages whose view
    /// models expose StatusBrush, StatusColor, Icon and Text. It takes the page's DataContext.
    /// </summary>
    public partial class XmViewStatusBox : UserControl
    {
        public XmViewStatusBox()
        {
            InitializeComponent();
        }
    }
}
