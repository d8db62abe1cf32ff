using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using DalnoVel.Commands;
using DalnoVel.ViewModels.Pages.Base;
using DalnoVel.Utils;
using DalnoVelWrapper;
using static DalnoVel.Commands.Globals;

namespace DalnoVel.ViewModels.Pages
{
    /// <summary>
    /// The view model for the Send back sensor type page.
    /// </summary>
    internal class XmViewModelSendBackTypePage : XmViewModelPageBase
    {
        /// <summary>
        /// _savedCommandSent means a save was attempted in this visit, whether or not it succeeded.
        /// _msgViewed keeps the result message to one showing. _inEditing is true while the editor
        /// is open.
        /// </summary>
        private bool _savedCommandSent;
        private bool _msgViewed;
        private bool _inEditing;

        /// <summary>
        /// Gets or sets the r button1.
        /// </summary>
        public bool RButton1 { get; set; }

        /// <summary>
        /// Gets or sets the r button 3.
        /// </summary>
        public bool RButton3 { get; set; }

        /// <summary>
        /// Gets or sets the send back sub title.
        /// </summary>
        public string SendBackSubTitle { get; set; }

        /// <summary>
        /// Gets or sets the send back button.
        /// </summary>
        public string SendBackButton { get; set; }

        /// <summary>
        /// Gets or sets the save button.
        /// </summary>
        public string SaveButton { get; set; }

        /// <summary>
        /// Gets or sets the download map send back.
        /// </summary>
        public string DownloadMapSendBack { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [not CMMC].
        /// </summary>
        public bool NotCMMC { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [not solberia].
        /// </summary>
        public bool NotSolberia { get; set; }

        #region Commands

        public ICommand ChooseSendModeCommand => new Commands.XmRelayCommand(OnChooseSendMode);

        public ICommand ViewCommand => new Commands.XmRelayCommand(OnView);

        public ICommand SaveCommand => new Commands.XmRelayCommand(OnSave);

        #endregion

        /// <summary>
        /// Called when [choose sens mode].
        /// </summary>
        /// <param name="num">The choice.</param>
        private void OnChooseSendMode(object num)
        {
            // RButton3 leads to the scenario-dependent next page, and any other choice ends the
            // wizard.
            if (RButton3)
            {
                SetNextPage();
            }
            else
            {
                NextPage = PageIndexes.LastIndex;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmViewModelSendBackTypePage"/> class.
        /// </summary>
        public XmViewModelSendBackTypePage()
        {
            Progress = 90;
            HelpPageIndex = 11;
            RButton3 = true;

            // The save folder is read once, at construction. A later change of that folder is not
            // reflected in this text.
            DownloadMapSendBack = string.Format((string)Application.Current.Resources["DownloadMapSendBackComment"], Utils.Utils.GetSaveDir());

        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public override void Update()
        {
            base.Update();
            NotCMMC = Model != ControllerModel.CMMC;
            NotSolberia = ActiveScenario != Scenario.LkSolberia;

            SetNextPage();
            // The flags are reset on every visit, so a save made earlier does not count for this
            // one.
            _msgViewed = _savedCommandSent = false;
            SendBackSubTitle = (string)Application.Current.Resources[ActiveScenario == Scenario.LkSolberia ? "SolberiaMapSendBackSubTitle" : "DownloadMapSendBackSubTitle"];
            SendBackButton = (string)Application.Current.Resources[ActiveScenario == Scenario.LkSolberia ? "SendBackSave" : "SendBackSend"];
            SaveButton = (string)Application.Current.Resources[ActiveScenario == Scenario.LkSolberia ? "SaveCMM" : "SaveLocally"];
            OnPropertyChanged("SendBackSubTitle");
            OnPropertyChanged("SendBackTitle");
            OnPropertyChanged("SendBackButton");
            OnPropertyChanged("SaveButton");
            // These are plain auto-properties, so the view is told of the new values here.
            OnPropertyChanged("NotCMMC");
            OnPropertyChanged("NotSolberia");
        }

        private void SetNextPage()
        {
            // For OpenLocal, stored connection details allow a jump straight to the send-back
            // configuration with those parameters. Without them, Zeiss maps go to the connection
            // type page and other types to map type selection.
            if (ActiveScenario == Scenario.OpenLocal)
            {
                RestoreConnectionDetails();
                if (_hasConnectionDetails)
                {
                    SetParameters(_connectionDetails.ConType, _connectionDetails.Ip, _connectionDetails.Port, _connectionDetails.Bps);
                    NextPage = PageIndexes.ConfigurationPageSendBackIndex;
                }
                else if (MapType == ControllerType.EZeissCAA)
                {
                    NextPage = PageIndexes.ConnTypePageIndex;
                }
                else
                {
                    NextPage = PageIndexes.SelectMapTypePageIndex;
                }
            }
            else if (ActiveScenario == Scenario.LkSolberia)
            {
                NextPage = PageIndexes.LastIndex;
            }
            else
            {
                NextPage = PageIndexes.ConfigurationPageSendBackIndex;
            }
            XmLogger.Logger.Debug("Current page: 12 ,Next page: " + (int)NextPage);
        }

        /// <summary>
        /// Determines whether is page valid.
        /// </summary>
        /// <returns>
        /// true in case the page is valid, else otherwise.
        /// </returns>
        internal override bool IsPageValid()
        {
            // The page cannot be left while the editor is open. In LkSolberia it also needs a save
            // attempt in this visit.
            return ActiveScenario != Scenario.LkSolberia ? !_inEditing : (!_inEditing && _savedCommandSent);
        }

        /// <summary>
        /// Asks for save.
        /// </summary>
        /// <returns>true in case the page is valid, else otherwise.</returns>
        public override bool AskForSave()
        {
            // With RButton1 the map is saved and the wizard finishes. Otherwise no new save runs
            // if one was already attempted or the license is a demo.
            if (RButton1)
            {
                // start colsing operation
                return SaveAndFinish();
            }
            RButton1 = false;
            return (_savedCommandSent || IsDemoLicense()) || Save();

        }

        /// <summary>
        /// Called when [view map].
        /// </summary>
        /// <param name="num">The parameter.</param>
        private void OnView(object num)
        {
            // This prevents a second editor from opening while one is already running. The flag
            // also holds IsPageValid false for that time.
            if (_inEditing) return;
            _inEditing = true;
            StartEditor();
            _inEditing = false;
        }

        /// <summary>
        /// Called when [save map].
        /// </summary>
        /// <param name="num">The parameter.</param>
        private void OnSave(object num)
        {
            // An explicit save clears both flags, so it always saves again and always shows its
            // result.
            _savedCommandSent = false;
            _msgViewed = false;
            SaveAndFinish();
        }

        /// <summary>
        /// Saves the and finish.
        /// </summary>
        /// <returns>true or false</returns>
        private bool SaveAndFinish()
        {
            // Only the first call in a visit saves, and later calls return true at once. The flag
            // is set even when Save fails, so true means a save was attempted, not that it
            // succeeded.
            if (!_savedCommandSent)
            {
                NextPage = PageIndexes.LastIndex;
                // IsDemoLicense is consulted only after a failed save, to pick the demo message
                // over the generic failure.
                string msg = Save() ? "SaveSuccess" : IsDemoLicense() ? "DemoLicenseSavemap" : "SaveFailed";
                _savedCommandSent = true;

                if (!_msgViewed)
                {
                    _msgViewed = true;
                    Utils.Utils.ShowInfo((string)Application.Current.Resources[msg]);

                }
            }
            return _savedCommandSent;
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <returns>true or false</returns>
        private bool Save()
        {
            return SaveMap(); 
        }

        public override string DisplayName => "Configuration";
    }
}
