/*
 * A WPF page control with no logic of its own; the constructor only loads the XAML that defines
 * it.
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
    /// Interaction logic for XmViewConfigurationPage.xaml
    /// </summary>
    public partial class XmViewConfigurationPage : UserControl
    {
        public XmViewConfigurationPage()
        {
            InitializeComponent();
        }
    }
}
