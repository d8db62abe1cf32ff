/*
 * A page control whose whole content comes from its XAML, loaded by the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalnoVel.Views.Pages
{
    /// <summary>
    /// Interaction logic for XmViewLicensePage.xaml
    /// </summary>
    public partial class XmViewLicensePage : UserControl
    {
        public XmViewLicensePage()
        {
            InitializeComponent();
        }
    }
}
