/*
 * Page that, after loading its XAML, points the gif1 element at trophy-anim.gif beside the running
 * assembly.
 */
using System;
using System.IO;
using System.Reflection;

namespace DalnoVel.Views.Pages
{
    /// <summary>
    /// Interaction logic for XmViewSummaryPage.xaml
    /// </summary>
    public partial class XmViewSummaryPage
    {
        public XmViewSummaryPage()
        {
            this.InitializeComponent();
            // The directory of the executing assembly gives an absolute path, which the absolute
            // Uri below requires.
            var gifPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/trophy-anim.gif";
            gif1.Source = new Uri(gifPath, UriKind.Absolute);
        }
    }
}
