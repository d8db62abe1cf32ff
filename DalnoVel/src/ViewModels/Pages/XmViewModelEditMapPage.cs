using System.Linq;
using System.Windows;
using System.Windows.Threading;
using DalnoVel.ViewModels.Pages.Base;
using DalnoVel.Commands;
using static DalnoVel.Commands.Globals;

namespace DalnoVel.ViewModels.Pages
{
    /// <summary>
    /// The EditMap page viewmodel.
    /// </summary>
    internal class XmViewModelEditMapPage : XmViewModelPageBase
    {
        private bool _done;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmViewModelEditMapPage"/> class.
        /// </summary>
        public XmViewModelEditMapPage()
        {
            Progress = 60;
            HelpPageIndex = 7;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public override void Update()
        {
            base.Update();

            MainWindow wizWindow = Application.Current.Windows.OfType<MainWindow>().First();
            XmViewModelWizardMain wizardMainViewModel = (XmViewModelWizardMain)wizWindow.DataContext;
            // The wizard's buttons stay disabled while the editor is pending.
            wizardMainViewModel.EnableBtns = false;
            NextPage = ActiveScenario != Scenario.Update ? PageIndexes.CalibTypePageIndex : PageIndexes.AboutPageIndex;
            // Until the editor returns, IsPageValid reports false, so the page cannot be left.
            _done = false;
            Subtitle = (string)Application.Current.Resources["HideWizard"];
            // The editor starts one second after Update, so the page and its subtitle are shown
            // first. The handler stops the timer before anything else, so the editor opens only
            // once.
            DispatcherTimer timer = new DispatcherTimer { Interval = System.TimeSpan.FromSeconds(1) };
            timer.Start();
            timer.Tick += (sender, args) =>
            {
                timer.Stop();
                bool change = StartEditor();

                // StartEditor's result chooses the follow-up text, depending on whether the map
                // changed.
                Subtitle = (string)Application.Current.Resources[change ? "ContinueWizard1" : "ContinueWizard2"];
                _done = true;
                Utils.XmLogger.Logger.Info("Map changed: " + change);
            };
            Utils.XmLogger.Logger.Debug("Current page: 8 ,Next page: " + (int)NextPage);
        }

        /// <summary>
        /// Determines whether is page valid.
        /// </summary>
        /// <returns>
        /// true in case the page is valid, else otherwise.
        /// </returns>
        internal override bool IsPageValid()
        {
            return _done;
        }

        public override string DisplayName => "EditMap";
    }
}
