/*
 * UserControl page defined in XAML; the code-behind adds nothing beyond the generated loading
 * step.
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
    /// Interaction logic for XmViewConnTypePage.xaml
    /// </summary>
    public partial class XmViewConnTypePage : UserControl
    {

        public XmViewConnTypePage()
        {
            // Creates the named elements, so it must run first.
            InitializeComponent();
        }
    }
}
