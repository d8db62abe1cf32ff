/*
 * A UserControl page with no code-behind logic; everything it displays and does is declared in the
 * accompanying XAML.
 */
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Effects;
using DalnoVel.Model;
using DalnoVel.Common;
using DalnoVel.Operation;


namespace DalnoVel.Views.Pages
{
    /// <summary>
    /// Interaction logic for XmViewSelectMapPage.xaml
    /// </summary>
    public partial class XmViewSelectMapPage : UserControl
    {
        public XmViewSelectMapPage()
        {
            InitializeComponent();
        }
    }
}
