namespace DalnoVel.Views.Pages
{
    /// <summary>
    /// Interaction logic for XmViewWelcomePage.xaml
    /// </summary>
    public partial class XmViewWelcomePage
    {
        public XmViewWelcomePage()
        {
            // Builds the controls declared in the XAML; the page has no other logic.
            this.InitializeComponent();
        }
    }
}
