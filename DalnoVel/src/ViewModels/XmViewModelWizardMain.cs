using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DalnoVel.Commands;
using DalnoVel.Help;
using DalnoVel.Utils;
using DalnoVel.ViewModels.Pages;
using DalnoVel.ViewModels.Pages.Base;
using static DalnoVel.Commands.Globals;

namespace DalnoVel.ViewModels
{
    /// <summary>
    /// The wizard host: it holds one page a PageIndexes value and moves between them. Next is
    /// open while the page is valid, and leaves only when the page's AskForSave agrees; the page
    /// shown next gets the page it came from before its Update runs.
    /// </summary>
    public class XmViewModelWizardMain : INotifyPropertyChanged
    {
        private Dictionary<PageIndexes, XmViewModelPageBase> _pages;
        private readonly Stack<PageIndexes> _history = new Stack<PageIndexes>();
        // Held here, because the mediator keeps its callbacks weakly.
        private readonly Action<object> _goBack;
        private PageIndexes _currentIndex;
        private XmViewModelPageBase _currentPage;
        private bool _enableBtns = true;

        public XmViewModelWizardMain()
        {
            _pages = CreatePages();
            _goBack = obj => MoveToPreviousPage();
            Mediator.Instance.Register(_goBack, ViewModelMessages.GoBack);

            // Without a licence the wizard starts at the License page.
            int options = 0;
            string error = null;
            MoveTo(XmViewModelPageBase.HasLic(ref options, ref error) ? PageIndexes.LoginIndex : PageIndexes.LicensePageIndex);
        }

        /// <summary>
        /// One page a PageIndexes value; the two Configuration steps share one page.
        /// </summary>
        private static Dictionary<PageIndexes, XmViewModelPageBase> CreatePages()
        {
            var configuration = new XmViewModelConfigurationPage();
            return new Dictionary<PageIndexes, XmViewModelPageBase>
            {
                { PageIndexes.WelcomePageIndex, new XmViewModelWelcomePage() },
                { PageIndexes.SelectMapPageIndex, new XmViewModelSelectMapPage() },
                { PageIndexes.SelectMapTypePageIndex, new XmViewModelSelectMapTypePage() },
                { PageIndexes.DisclaimerPageIndex, new XmViewModelDisclaimerPage() },
                { PageIndexes.ConnTypePageIndex, new XmViewModelConnTypePage() },
                { PageIndexes.DownloadLocationPageIndex, new XmViewModelDownloadLocationPage() },
                { PageIndexes.ConfigurationPageSendBackIndex, configuration },
                { PageIndexes.ConfigurationPageIndex, configuration },
                { PageIndexes.EditMapPageIndex, new XmViewModelEditMapPage() },
                { PageIndexes.CalibTypePageIndex, new XmViewModelCalibTypePage() },
                { PageIndexes.SixParamsCalibPageIndex, new XmViewModelSixParamsCalibPage() },
                { PageIndexes.CalibSquarePageIndex, new XmViewModelCalibSquarePage() },
                { PageIndexes.SendBackTypePageIndex, new XmViewModelSendBackTypePage() },
                { PageIndexes.LastIndex, new XmViewModelSummaryPage() },
                { PageIndexes.OpenMapPageIndex, new XmViewModelOpenMapPage() },
                { PageIndexes.ConvertMapPageIndex, new XmViewModelConvertMapPage() },
                { PageIndexes.CreateMapPageIndex, new XmViewModelCreateMapPage() },
                { PageIndexes.LoginIndex, new XmViewModelLoginPage() },
                { PageIndexes.LicensePageIndex, new XmViewModelLicensePage() }
            };
        }

        public XmViewModelPageBase CurrentPage
        {
            get => _currentPage;
            private set
            {
                _currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        /// <summary>
        /// Next and Prev are open only while this is true; the editor closes them while it is pending.
        /// </summary>
        public bool EnableBtns
        {
            get => _enableBtns;
            set
            {
                _enableBtns = value;
                OnPropertyChanged("EnableBtns");
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public ICommand NextCommand => new XmRelayCommand(obj => MoveToNextPage(), obj => CanMoveNext);
        public ICommand PrevCommand => new XmRelayCommand(obj => MoveToPreviousPage(), obj => CanMoveBack);
        public ICommand HelpCommand => new XmRelayCommand(ShowHelp);

        /// <summary>
        /// Stops the current page's operation, if it runs one.
        /// </summary>
        public ICommand CancelCommand => new XmRelayCommand(obj => (CurrentPage as XmViewModelOperationPageBase)?.ReportCancelEvent());

        /// <summary>
        /// Starts the scenario named by the parameter: a new map is made on the CreateMap page,
        /// "Convert" is the Update scenario begun on the ConvertMap page, and every other scenario
        /// starts by choosing the map.
        /// </summary>
        public ICommand ScenarioCommand => new XmRelayCommand(StartScenario);

        private bool CanMoveNext => EnableBtns && CurrentPage.IsPageValid();
        private bool CanMoveBack => EnableBtns && _history.Count > 0;

        /// <summary>
        /// Goes to the page's NextPage when the page is valid and its AskForSave agrees.
        /// </summary>
        public void MoveToNextPage()
        {
            if (!CanMoveNext || !CurrentPage.AskForSave())
                return;
            _history.Push(_currentIndex);
            MoveTo(CurrentPage.NextPage);
        }

        public void MoveToPreviousPage()
        {
            if (_history.Count > 0)
                MoveTo(_history.Pop());
        }

        private void StartScenario(object scenario)
        {
            // Each scenario begins as a fresh run: new pages, and nothing the last one shared.
            XmViewModelPageBase.ClearSharedState();
            _pages = CreatePages();
            var convert = (string)scenario == "Convert";
            XmViewModelPageBase.ActiveScenario = convert ? Scenario.Update : (Scenario)Enum.Parse(typeof(Scenario), (string)scenario);
            _history.Push(_currentIndex);
            MoveTo(convert ? PageIndexes.ConvertMapPageIndex
                : XmViewModelPageBase.ActiveScenario == Scenario.Create ? PageIndexes.CreateMapPageIndex : PageIndexes.SelectMapPageIndex);
        }

        /// <summary>
        /// The page's Update runs before it is shown, so its view shows what Update set. A page
        /// that sends the wizard back from its Update is not shown.
        /// </summary>
        private void MoveTo(PageIndexes index)
        {
            var page = _pages[index];
            if (CurrentPage != null)
                page.PreviousPage = _currentIndex;
            _currentIndex = index;
            XmLogger.Logger.Debug("Wizard page: " + index);
            page.CreateProgressBar();
            page.Update();
            if (_currentIndex != index)
                return;
            if (CurrentPage != null)
                CurrentPage.IsCurrentPage = false;
            page.IsCurrentPage = true;
            CurrentPage = page;
            CommandManager.InvalidateRequerySuggested();
        }

        private void ShowHelp(object obj)
        {
            var page = new HelpManager("help.xml").GetPage(CurrentPage.HelpPageIndex);
            new HelpWindow(page) { Owner = Application.Current.MainWindow }.ShowDialog();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
