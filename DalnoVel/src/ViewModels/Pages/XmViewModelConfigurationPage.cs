/*
 * Drives the wizard page that retrieves, sends or converts a map through the native map instance
 * and shows the outcome. Update picks the operation and its status type from the active scenario
 * and previous page, then UpdateSettings loads resource texts, resets the UI to pending and calls
 * Initialize, which starts the worker. DoOperation runs the chosen operation on that worker,
 * forwarding native progress through UpdateProgressBar, and ResetUI switches brushes, icon,
 * buttons and paths to success or failure. The retry button then reruns Update, opens the editor
 * or picks a folder, depending on type and result.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;

using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Media;
using System.Configuration;

using DalnoVel.ViewModels.Pages.Base;
using DalnoVel.Commands;
using DalnoVel.Utils;
using DalnoVel.ViewModels.Components;


using DalnoVelWrapper;

namespace DalnoVel.ViewModels.Pages
{
    public class XmViewModelConfigurationPage : XmViewModelOperationPageBase
    {
        /// <summary>
        /// Outcome of the last operation; Undefined before it runs and while it runs.
        /// </summary>
        private enum Result
        {
            Undefined,
            Success,
            Failure
        }

        /// <summary>
        /// Selects which operation runs, and with it the texts, the visible buttons and what the
        /// retry button does.
        /// </summary>
        private enum StatusType
        {
            Connection,
            RetrievedMap,
            SendMap,
            ConvertMap,
            SelectLocation
        }

        private Result _result = Result.Undefined;

        public Brush StatusBrush
        {
            get 
            {
                return _sbrush;
            }
            set
            {
                _sbrush = value;
                OnPropertyChanged("StatusBrush");
            }
        }
        public Brush StatusColor
        {
            get
            {
                return _scolor;
            }
            set
            {
                _scolor = value;
                OnPropertyChanged("StatusColor");
            }
        }
        public string Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
                OnPropertyChanged("Icon");
            }
        }

        public Visibility ProgressBarVisibility
        {
            get
            {
                return _progressBarVisibility;
            }
            set
            {
                _progressBarVisibility = value;
                OnPropertyChanged("ProgressBarVisibility");
            }
        }

        public Visibility ShowRetryButton
        {
            get
            {
                return _showRetryButton;
            }
            set
            {
                _showRetryButton = value;
                OnPropertyChanged("ShowRetryButton");
            }
        }

        public Visibility ShowBrowseButton
        {
            get
            {
                return _showBrowseButton;
            }
            set
            {
                _showBrowseButton = value;
                OnPropertyChanged("ShowBrowseButton");
            }
        }

        public Visibility ShowBackupPath
        {
            get
            {
                return _showBackupPath;
            }
            set
            {
                _showBackupPath = value;
                OnPropertyChanged("ShowBackupPath");
            }
        }


        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public string FilePath
        {
            get
            {
                return _filepath;
            }
            set
            {
                _filepath = value;
                OnPropertyChanged("FilePath");
            }
        }

        public string FilePathBackup
        {
            get
            {
                return _filebackpath;
            }
            set
            {
                _filebackpath = value;
                OnPropertyChanged("FilePathBackup");
            }
        }

        public Visibility ShowPath
        {
            get
            {
                return _showpath;
            }
            set
            {
                _showpath = value;
                OnPropertyChanged("ShowPath");
            }
        }

        public string RetryButtonText
        {
            get
            {
                return _btntext;
            }
            set
            {
                _btntext = value;
                OnPropertyChanged("RetryButtonText");
            }
        }

        /// <summary>
        /// Plain auto-property: assigning it raises no change notice, so only bindings read
        /// afterwards see the value set in Update.
        /// </summary>
        public string BrowseButtonText { get; set; }

        /// <summary>
        /// Returns a new command object on each read.
        /// </summary>
        public ICommand TryAgainCommand
        {
            get
            {
                return new XmRelayCommand(DoCommand); 
            }
        }

        public ICommand BrowseCommand
        {
            get
            {
                return new XmRelayCommand(OnBrowse);
            }
        }

        private void OnBrowse(object obj)
        {
            // Takes FilePath from two characters before its first colon, one character before a
            // drive letter, and opens that path's directory in Explorer. The colon must be at
            // index 2 or later, otherwise the start index is negative and Substring throws.
            string folderPath = System.IO.Path.GetDirectoryName(FilePath.Substring(FilePath.IndexOf(":", StringComparison.Ordinal) - 2));
            System.Diagnostics.Process.Start("explorer.exe", folderPath);
        }

        public int progressValue { get; set; }
        public string progressText { get; set; }

        /// <summary>
        /// Starts pending with no path shown; nothing runs until Update chooses an operation.
        /// </summary>
        public XmViewModelConfigurationPage()
        {
            Console.WriteLine("XmViewModelConfigurationPage");
            HelpPageIndex = 5;
            ShowPath = Visibility.Collapsed;
            ResetUI(Result.Undefined);

        }

        public override void DoOperation()
        {
            // Prevents a second run; base Initialize clears this flag before starting the worker.
            if (IsOperationFinished)
                return;

            //progress bar
            UpdateProgressBar(0, string.Empty);
            // During the operation the native module calls UpdateProgressBar through this
            // delegate.
            DalnoVelWrapper.ProgressBarCB progressBarCallback = new DalnoVelWrapper.ProgressBarCB(UpdateProgressBar);

            // A normal GCHandle keeps the delegate from being collected while native code may
            // still call it; it is freed once the operation returns.
            handle = GCHandle.Alloc(progressBarCallback);
            _mapInstance.ProgressBarRegisterCallback(progressBarCallback);
        

            // Blocks this worker thread until the native send, retrieve or convert call returns
            // true or false.
            bool succeeded = _operation();
            // Set before the cancel check, so a cancelled run also counts as finished while its UI
            // stays in the pending state.
            IsOperationFinished = true;
            // The worker still exists during DoWork, so this reads the real CancellationPending.
            if (!IsOperationCancelled())
            {
                Console.WriteLine("DoOperation");
                XmLogger.Logger.Debug("Current page: 6 ,DoOperation");
                ResetUI(succeeded ? Result.Success : Result.Failure);
                CommandManager.InvalidateRequerySuggested();
            }
            if (handle.IsAllocated)
            {
                handle.Free();
            }
        }

        private void DoCommand(object obj)
        {
            // After a successful conversion ResetUI labels the retry button as opening the editor,
            // and this branch does that.
            if (_type == StatusType.ConvertMap && _result == Result.Success)
            {
                StartEditor();
            }
            else if (_type == StatusType.SelectLocation)
            {
                _result = Result.Undefined;
                string mapPath = string.Empty;

                // _result becomes Success only when a folder is chosen; dismissing the dialog
                // leaves it Undefined and keeps the old map path.
                if (Utils.Utils.OpenFolder(ref mapPath))
                {
                    _result = Result.Success;
                    _mapInstance.FullPath = mapPath;
                    FilePath = string.Format((string)Application.Current.Resources["MapLocation"], mapPath);

                }
            }
            else
            {
                // Any other type, or a pending or failed conversion, reruns Update, which selects
                // and restarts an operation.
                TryAgain();
            }
        }

        private void TryAgain()
        {
            XmLogger.Logger.Debug("Current page: 6 ,Try again");
            Update();
        }
        /// <summary>
        /// Stores the result and sets every bound visual for it; the three states differ in
        /// brushes, icon, visible buttons and paths, and progress bar visibility.
        /// </summary>
        private void ResetUI(Result result)
        {
            _result = result;
            switch (result)
            {
                case Result.Undefined:
                    StatusBrush = (Brush)Application.Current.Resources["DisclaimerBrush"];
                    StatusColor = (Brush)Application.Current.Resources["DisclaimerDark"];
                    Icon = "/Assets/warning-icon.png";
                    ShowRetryButton = Visibility.Hidden;
                    ShowBrowseButton = Visibility.Collapsed;
                    ShowPath = Visibility.Collapsed;
                    ShowBackupPath = Visibility.Collapsed;
                    ProgressBarVisibility = Visibility.Visible;
                    XmLogger.Logger.Debug("Current page: 6 ,Operation Undefined");
                    break;
                case Result.Success:
                    Text = _success;

                    // For a send, the success title moves to the subtitle and the body shows
                    // controller-specific next steps.
                    if (_type == StatusType.SendMap)
                    {                                 
                        Subtitle = _success;
                        Text = GetAfterSendString(MapType);
                    }
   
                    StatusBrush = (Brush)Application.Current.Resources["SuccessBrush"];
                    StatusColor = (Brush)Application.Current.Resources["SuccessDark"];
                    // Only a conversion keeps the retry button after success, relabelled below to
                    // open the editor.
                    ShowRetryButton = _type == StatusType.ConvertMap ? Visibility.Visible : Visibility.Hidden;
                    ShowBrowseButton = _type == StatusType.RetrievedMap ? Visibility.Visible : Visibility.Collapsed;
                    ShowPath = Visibility.Visible;
                    ProgressBarVisibility = Visibility.Hidden;
                    ShowBackupPath = (_type == StatusType.RetrievedMap) ? Visibility.Visible : Visibility.Collapsed;
                    // The download's backup is in the backup folder of the map's type, machine
                    // number and year, as OpenMap's backup.
                    FilePathBackup = string.Format((string)Application.Current.Resources["MapLocationBackup"], GenerateBackupFolderPath());
                    Icon = "/Assets/success-icon.png";
                    RetryButtonText = (string)Application.Current.Resources["OpenEditor"];
                    XmLogger.Logger.Debug("Current page: 6 ,Operation Success");
                    // After a send or retrieval, connection details are saved only when
                    // GetDownloadedMap succeeds; otherwise the failure is logged with the current
                    // text.
                    if (_type == StatusType.SendMap || _type == StatusType.RetrievedMap)
                    {
                        if (GetDownloadedMap())
                        {
                            SaveConnectionDetails();
                        }
                        else
                        {
                            XmLogger.Logger.Error("Current page: 6 , Download map failed" + Text);
                        }
                    }
                    break;
                case Result.Failure:
                    
                    // Appends the wrapper's error message to the failure title loaded by
                    // UpdateSettings.
                    Text = _failure + " " + _mapInstance.ErrorMessage;
                    XmLogger.Logger.Error("Current page: 6 , " + Text);
                    StatusBrush = (Brush)Application.Current.Resources["FailureBrush"];
                    StatusColor = (Brush)Application.Current.Resources["FailureDark"];
                    ShowRetryButton = Visibility.Visible;
                    ShowPath = Visibility.Collapsed;
                    ShowBackupPath = Visibility.Collapsed;
                    ProgressBarVisibility = Visibility.Hidden;
                    Icon = "/Assets/error-icon.png";
                    break;
            }
            XmLogger.Logger.Debug("Current page: 6 ,Next page: " + ((int)NextPage).ToString());
            // Raised regardless of value because the IsOperationFinished setter skips equal
            // values, yet bindings that depend on the result must refresh.
            OnPropertyChanged("IsOperationFinished");
        }

        /// <summary>
        /// Controller types without a case return an empty string, which leaves Text empty after a
        /// successful send.
        /// </summary>
        private string GetAfterSendString(ControllerType mapType_)
        { 
            string res = "";
            switch (mapType_)
            {
                case DalnoVelWrapper.ControllerType.EZeissCAA:
                    res = (string)Application.Current.Resources["AfterSendZeiss"];
                    break;
                case DalnoVelWrapper.ControllerType.EHexagonBSDEA:
                case DalnoVelWrapper.ControllerType.C5:
                case DalnoVelWrapper.ControllerType.eCtHexagon:
                    res = (string)Application.Current.Resources["AfterSendHexagon"];
                    break;
                case DalnoVelWrapper.ControllerType.Mitutoyo:
                    res = (string)Application.Current.Resources["AfterSendMitutoyo"];
                    break;
            }
            return res;
        }
        /// <summary>
        /// Stores the machine number in connections.ini under the controller type name minus its
        /// first character, so EZeissCAA is stored as "ZeissCAA". Nothing is saved when the machine number is
        /// empty.
        /// </summary>
        private void SaveConnectionDetails()
        {
            // Without map data an error is shown and nothing is saved.
            if (_mapData == null)
            {
                Utils.Utils.ShowError((string)Application.Current.Resources["EmptyMap"], true, MessageBoxImage.Hand);
                return;
            }


            string machineNum = (_mapData != null && !string.IsNullOrEmpty(_mapData.machineNum)) ? _mapData.machineNum : string.Empty;
            if (machineNum != string.Empty)
            {
                string connectionString;
                CreateConnectionString(out connectionString);
                // Writes to connections.ini in the save directory, keyed by the machine number,
                // with the string built by CreateConnectionString.
                Utils.IniParser.Save(Utils.Utils.GetSaveDir() + "/connections.ini", MapType.ToString().Substring(1), machineNum, connectionString);
            }
        }

        /// <summary>
        /// With a demo license the page is valid once finished, even after a failure.
        /// </summary>
        internal override bool IsPageValid()
        {
            return (IsOperationFinished && (_result == Result.Success || IsDemoLicense()));
        }

        /// <summary>
        /// All string parameters are resource keys, not texts. Because it ends with Initialize,
        /// calling it starts the operation, so _type and _operation must already be set.
        /// </summary>
        private void UpdateSettings(string subtitle, string success, string failure, string filepath, string next, string prev)
        {
            Subtitle = (string)Application.Current.Resources[subtitle];
            _success = (string)Application.Current.Resources[success];
            _failure = (string)Application.Current.Resources[failure];

            if (!string.IsNullOrEmpty(filepath))
            {
                // An empty key leaves FilePath unchanged; otherwise the resource is a format
                // string filled with the current map path.
                FilePath = string.Format((string)Application.Current.Resources[filepath], _mapInstance.FullPath);
            }


            _result = Result.Undefined;

            NextButtonText = (string)Application.Current.Resources[next];
            PrevButtonText = (string)Application.Current.Resources[prev];
            ResetUI(Result.Undefined);
            Initialize();
        }

        /// <summary>
        /// Branches are tested in order: with the Download scenario, arriving from the
        /// connection-type page takes the retrieve branch, while other scenarios from that page
        /// send. When no branch matches, nothing starts and only the log line runs.
        /// </summary>
        public override void Update()
        {
            base.Update();

            Text = string.Empty;
            RetryButtonText = (string)Application.Current.Resources["TryAgain"];
            BrowseButtonText = (string)Application.Current.Resources["OpenLocation"];
            // Coming from the send-back type page is excluded here so that it falls through to the
            // send branch.
            if (ActiveScenario == Globals.Scenario.Download && PreviousPage != Globals.PageIndexes.SendBackTypePageIndex)
            {
                // An empty map path defaults to the save directory. Zeiss maps also get a new
                // temporary subfolder there.
                if (_mapInstance.FullPath.Length == 0)
                {
                    _mapInstance.FullPath = Utils.Utils.GetSaveDir();
                    if (MapType == ControllerType.EZeissCAA)
                    {
                        _mapInstance.FullPath += Utils.Utils.GenerateTempFolderName();
                        Utils.Utils.CreateFolder(_mapInstance.FullPath);
                    }
                }

                // Each branch sets _type and _operation before UpdateSettings, because the worker
                // started there reads them.
                _type = StatusType.RetrievedMap;
                _operation = DownloadMapFromController;
                UpdateSettings("AttemptRetrieve", "RetrievingSuccessTitle", "RetrievingFailureTitle", "MapLocationFinal",
                                "Next", "Prev");
                NextPage = Globals.PageIndexes.CalibTypePageIndex;
                Progress = 30;
            }
            else if ((PreviousPage == Globals.PageIndexes.SendBackTypePageIndex || PreviousPage == Globals.PageIndexes.ConnTypePageIndex)
                        || (ActiveScenario == Globals.Scenario.OpenLocal && PreviousPage == Globals.PageIndexes.DisclaimerPageIndex))
            {
                // The Solberia scenario gets its own success text; a demo license replaces the
                // failure text.
                string success = (ActiveScenario == Globals.Scenario.LkSolberia) ? "SendBackSuccessSolberia" : "SendBackSuccess";
                string failure = IsDemoLicense() ? "DemoLicenseSendToController" : "SendBackFailure";
                _type = StatusType.SendMap;
                _operation = SendMapToController;
                UpdateSettings("AttemptSend", success, failure, "",
                                "Next", "Prev");
                NextPage = Globals.PageIndexes.LastIndex;
                Progress = 100;
            }
            else if (PreviousPage == Globals.PageIndexes.ConvertMapPageIndex)
            {
                // A conversion reached from the convert page leads back to the welcome page
                // afterwards.
                _type = StatusType.ConvertMap;
                _operation = ConvertMap;
                UpdateSettings("AttemptConvert", "ConvertSuccess", "ConvertFailure", "",
                                "Next", "Prev");
                NextPage = Globals.PageIndexes.WelcomePageIndex;
                Progress = 100;
            }

            XmLogger.Logger.Debug("Configuration page: " + _type.ToString());
        }
        /// <summary>
        /// Called once by DoOperation with zero and then by the native module, both on the worker
        /// thread.
        /// </summary>
        public bool UpdateProgressBar(int currentPercentage_, string currentLabel_)
        {
            
            if (!IsOperationCancelled())
            {
                // Stored before ReportProgressEvent because the base progress handler only raises
                // change notices for these two properties.
                progressValue = currentPercentage_;
                progressText = currentLabel_;
 
                ReportProgressEvent(currentPercentage_, currentLabel_);
                XmLogger.Logger.Info("Progress status: " + progressValue.ToString() + "Progress bar message: " + progressText);
            }

            return (!IsOperationCancelled()); // if cancel request this should return false in order to stop the operation on the native module
        }
        public override string DisplayName
        {
            get { return "Configuration"; }
        }

        /// <summary>
        /// Keeps the progress delegate alive for the length of one DoOperation.
        /// </summary>
        private GCHandle handle;
        private Brush _sbrush;
        private Brush _scolor;
        private string _icon;
        private Visibility _progressBarVisibility;
        private Visibility _showRetryButton;
        private Visibility _showBrowseButton;

        private Visibility _showBackupPath;
        private string _text;
        private string _filepath;
        private string _filebackpath;
        private Visibility _showpath;
        private string _btntext;
        /// <summary>
        /// The native call chosen by Update; true means success.
        /// </summary>
        private Func<bool> _operation;
        private StatusType _type;
        private string _success;
        private string _failure;
    }
}
