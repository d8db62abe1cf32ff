using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DalnoVel.Commands;
using DalnoVel.ViewModels.Pages.Base;
using DalnoVel.Utils;
using DalnoVelWrapper;
using static DalnoVel.Commands.Globals;

namespace DalnoVel.ViewModels.Pages
{
    /// <summary>
    /// This is the page that picks the storage folder. In the Download scenario it also prepares
    /// the target path for the map that will be fetched.
    /// </summary>
    public class XmViewModelDownloadLocationPage : XmViewModelPageBase
    {
        private Brush _sbrush;
        private Brush _scolor;
        private string _icon;
        private string _text;
        private string _filepath;

        /// <summary>
        /// Gets or sets the color of the Status brush.
        /// </summary>
        public Brush StatusBrush
        {
            get { return _sbrush; }
            set
            {
                _sbrush = value;
                OnPropertyChanged("StatusBrush");
            }
        }

        /// <summary>
        /// Gets or sets the color of the Status.
        /// </summary>
        public Brush StatusColor
        {
            get { return _scolor; }
            set
            {
                _scolor = value;
                OnPropertyChanged("StatusColor");
            }
        }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        public string Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                OnPropertyChanged("Icon");
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        public string FilePath
        {
            get { return _filepath; }
            set
            {
                _filepath = value;
                OnPropertyChanged("FilePath");
            }
        }

        #region Commands
        public ICommand BrowseCommand => new Commands.XmRelayCommand(DoCommand);
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="XmViewModelDownloadLocationPage"/> class.
        /// </summary>
        public XmViewModelDownloadLocationPage()
        {
            System.Console.WriteLine("XmViewModelConfigurationPage");
            HelpPageIndex = 5;
            // These setters raise change notification, so the initial texts and warning icon reach
            // the view.
            ResetUI();
        }
        private void DoCommand(object obj)
        {
            // The folder is built from the stored "MapFolder" setting. It is created if absent, so
            // the dialog always opens on an existing directory.
            string saveDir = Utils.Utils.GetEntry("MapFolder") + "\\SavedMaps";
            if (!System.IO.Directory.Exists(saveDir))
            {
                System.IO.Directory.CreateDirectory(saveDir);
            }
            var folderDlg = new FolderSelectDialog
            {   
                InitialDirectory = saveDir,
                Title = "Select a folder"
            };
            // The handle of the WPF main window makes it the owner of the folder dialog.
            System.IntPtr mainWindowHandle = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle;
            // Cancelling, or choosing a blank path, sends the wizard back one page.
            if (folderDlg.Show(mainWindowHandle) && !string.IsNullOrWhiteSpace(folderDlg.FileName))
            {
                // The choice is used only if the folder holds at least one file, at any depth. An
                // empty folder leaves the setting and the map path untouched. The search stops at
                // the first file and skips subfolders that cannot be read.
                bool hasFiles = System.IO.Directory.EnumerateFiles(folderDlg.FileName, "*", new System.IO.EnumerationOptions { RecurseSubdirectories = true, AttributesToSkip = 0 }).Any();
                if (hasFiles)
                {
                    // The parent of the chosen folder is stored. Choosing C:\Maps\Job1 stores
                    // C:\Maps.
                    Utils.Utils.StoreSettings("MapFolder", System.IO.Path.GetDirectoryName(folderDlg.FileName));
                    _mapInstance.FullPath = folderDlg.FileName;
                }
            }
            else
            {
                Mediator.Instance.NotifyColleagues(ViewModelMessages.GoBack, 0);
            }
        }


        /// <summary>
        /// Resets the UI.
        /// </summary>
        private void ResetUI()
        {
            Text = (string)Application.Current.Resources["DownloadLocationText"];
            StatusBrush = (Brush)Application.Current.Resources["DisclaimerBrush"];
            StatusColor = (Brush)Application.Current.Resources["DisclaimerDark"];
            Icon = "/Assets/warning-icon.png";
            FilePath = (string)Application.Current.Resources["FilePath"];
        }

        /// <summary>
        /// Determines whether is page valid.
        /// </summary>
        /// <returns>
        /// true in case the page is valid, else otherwise.
        /// </returns>
        internal override bool IsPageValid()
        {
            return true;
        }


        /// <summary>
        /// Updates this instance.
        /// </summary>
        public override void Update()
        {
            base.Update();

            NextButtonText = (string)Application.Current.Resources["Next"];
            PrevButtonText = (string)Application.Current.Resources["Prev"];
            Subtitle = (string)Application.Current.Resources["DownloadPath"];
            Progress = 30;

            // A new target is generated on every Update, so revisiting the page yields a fresh
            // name.
            FilePath = Utils.Utils.GetSaveDir();
            if (ActiveScenario == Scenario.Download)
            {
                // A Zeiss map is a folder: a generated folder name is appended to the save
                // directory, and the folder is created at once. Other types get a generated file
                // name, with the extension for that map type, inside the save directory.
                _mapInstance.FullPath = MapType == ControllerType.EZeissCAA ? Utils.Utils.GetSaveDir() + Utils.Utils.GenerateTempFolderName() : Utils.Utils.GetSaveDir() + "\\" + Utils.Utils.GenerateTempName(Utils.Utils.GetExtensionPerType(MapType));
                if (MapType == ControllerType.EZeissCAA) Utils.Utils.CreateFolder(_mapInstance.FullPath);
            }
            NextPage = ActiveScenario == Scenario.OpenLocal ? PageIndexes.LocalMapPage : PageIndexes.ConfigurationPageIndex;
            XmLogger.Logger.Debug("Current page: 5 ,Next page: " + (int)NextPage);
        }

        public override string DisplayName => "Configuration";
    }
}
