/*
 * Base class for the map wizard's pages: it holds the page text and navigation bound to the
 * window, plus static state every page shares, namely the controller type and model, the active
 * scenario, one Map object and the map data read from it. Pages move a map between a controller, a
 * file on disk and the editor through the shared Map, calling DownloadMapFromController,
 * GetDownloadedMap or ConvertMap to fill _mapData, then StartEditor, and then SaveMap and
 * SendMapToController. Connection settings are kept per controller type and machine number in
 * connections.ini, written by CreateConnectionString and read back by RestoreConnectionDetails.
 * Backups go into a folder per type, machine and year, which SaveBackup writes and IsBackupExist
 * checks. ClearSharedState resets the shared state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.IO;
using System.Linq;
using static DalnoVel.Commands.Globals;
using DalnoVel.Dialogs;
using DalnoVel.Utils;
using DalnoVel.Utils.Anketa;
using DalnoVelWrapper;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using static DalnoVel.Utils.XmLogger;
using System.Globalization;
using System.Windows.Resources;
using DalnoVel.Views.MainMenu.Commands;


namespace DalnoVel.ViewModels.Pages.Base
{
    using Utils = DalnoVel.Utils.Utils;

    public abstract class XmViewModelPageBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Choices for the type picker. SelectedMapType casts each entry straight to
        /// ControllerType, so an entry's number selects the ControllerType member that has the same
        /// number, whatever its name here.
        /// </summary>
        public enum ControllersList { Nikon = 2, Mitutoyo = 7, Solberia = 1, Bns = 4, Hexagon = 6, EasyCMM = 3, ZeissY = 10,  Renishaw = 14, Sheffield = 13, Xmcomp = 12 };


        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }
        private string _subtitle;
        public string Subtitle
        {
            get => _subtitle;
            set
            {
                _subtitle = value;
                OnPropertyChanged("Subtitle");
            }
        }

        private ObservableCollection<string> _steps;
        public ObservableCollection<string> Steps
        {
            get => _steps;
            set
            {
                _steps = value;
                OnPropertyChanged("Steps");
            }
        }

        /// <summary>
        /// Each array holds resource keys, not display text. CreateProgressBar looks each key up in
        /// the application resources to build Steps.
        /// </summary>
        private readonly string[] _downloadSteps = { "DownloadMap1", "DownloadMap2", "DownloadMap3", "DownloadMap4" };
        private readonly string[] _openSteps = { "OpenMap1", "DownloadMap3", "OpenMap4" };
        private readonly string[] _updateSteps = { "OpenMap1", "DownloadMap3", "UpdateMap4" };


        private int _progress;
        public int Progress
        {
            get => _progress;
            set
            {
                _progress = value;
                OnPropertyChanged("Progress");
            }
        }

        private bool _bIsCurrentPage;
        public bool IsCurrentPage//is page visible?
        {
            get => _bIsCurrentPage;
            set
            {
                // The notification is raised only on a real change, so setting the same value
                // twice does not signal the view again.
                if (value != _bIsCurrentPage)
                {
                    _bIsCurrentPage = value;
                    OnPropertyChanged("IsCurrentPage");
                }
            }

        }

        public Commands.Globals.PageIndexes PreviousPage { get; set; }
        public Commands.Globals.PageIndexes NextPage { get; set; }

        public bool IsLastPage { get; set; } = false;

        public int HelpPageIndex { get; set; }


        private string _nextText;
        public string NextButtonText
        {
            get => _nextText;
            set
            {
                _nextText = value;
                OnPropertyChanged("NextButtonText");
            }
        }

        private string _prevText;
        public string PrevButtonText
        {
            get => _prevText;
            set
            {
                _prevText = value;
                OnPropertyChanged("PrevButtonText");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        //variables
        public static ControllerModel Model { get; set; }
        /// <summary>
        /// This and the other static members are shared by every page instance, so a value set on
        /// one page is what the next page reads.
        /// </summary>
        public static Scenario ActiveScenario { get; set; }
        /// <summary>
        /// Set by StartEditor when the editor saved at least once, and cleared again by a
        /// successful SaveMap.
        /// </summary>
        public static bool m_editorChanged { get; set; } = false;
        /// <summary>
        /// Whether the last SaveMap wrote the map.
        /// </summary>
        protected static bool m_mapSaved;
        /// <summary>
        /// Filled from the editor by StartEditor with duplicates removed, and passed by reference
        /// to Map.SaveMap.
        /// </summary>
        public static List<string> m_changedParametersList = new List<string>();
        /// <summary>
        /// Guards StartEditor so that a second call made while the editor dialog is open does not
        /// show another dialog.
        /// </summary>
        public static bool isOpened = false;


        /// <summary>
        /// Shared by all pages, while _hasConnectionDetails belongs to each page instance. A page
        /// that has not yet loaded the details runs RestoreConnectionDetails on its first
        /// GetConnectionType call, even if another page already filled them.
        /// </summary>
        protected static Commands.Globals.ConnectionDetails _connectionDetails;

        public static ControllerType MapType { get; set; } = ControllerType.Undefined;

        private ControllersList _selectedMapType;
        public ControllersList SelectedMapType
        {
            get => _selectedMapType;
            set
            {
                _selectedMapType = value;
                // SelectedType is an auto-property with no notification of its own, so the setter
                // raises its change here as well.
                SelectedType = (ControllerType)value;
                OnPropertyChanged("SelectedType");
                OnPropertyChanged("SelectedMapType");
            }
        }

        public ControllerType SelectedType { get; set; }

        /// <summary>
        /// Created once and never replaced. Resets only clear its FullPath, so its other settings,
        /// such as the connection parameters from SetParameters, carry over.
        /// </summary>
        protected static Map _mapInstance = new Map();
        protected static EditorMapFile _mapData;

        /// <summary>
        /// Sets what the pages share back to its state at the program's start.
        /// </summary>
        internal static void ClearSharedState()
        {
            // A blank path makes DownloadMapFromController pick a new temporary path and makes
            // GetDownloadedMap ask the user for a file.
            _mapInstance.FullPath = string.Empty;
            _mapData = null;
            _connectionDetails = new Commands.Globals.ConnectionDetails();
            MapType = ControllerType.Undefined;
            Model = ControllerModel.Undefined;
            ActiveScenario = Scenario.Undefined;
            m_changedParametersList.Clear();
            m_editorChanged = false;
            m_mapSaved = false;
        }

        protected string licenseMsg;
        protected int licenseOption;

        /// <summary>
        /// Set only by RestoreConnectionDetails. While it is true, GetConnectionType returns the
        /// stored connection type unchanged.
        /// </summary>
        protected bool _hasConnectionDetails;
        private static readonly string[] typesMitutoyo = { "CMMC", "UC100", "UC200", "UC400" };

        protected XmViewModelPageBase()
        {
            NextButtonText = (string)App.Current.Resources["Next"];
            PrevButtonText = (string)App.Current.Resources["Prev"];
            // Going through the property setter also sets SelectedType and raises both
            // notifications.
            SelectedMapType = ControllersList.Mitutoyo;
        }

        public abstract string DisplayName { get; }
        protected virtual void Initialize() { }
        internal abstract bool IsPageValid();
        public void CreateProgressBar()
        {
            // Only Download gets its own title. Every other scenario shows the open-map title.
            Title = (string)App.Current.Resources[ActiveScenario == Scenario.Download ? "DownloadMapTitle" : "OpenMapTitle"];

            // Download uses the download steps and OpenLocal the open steps. Any other scenario,
            // Update included, falls through to the update steps. ActiveScenario must be set
            // before this is called.
            string[] stepKeys = ActiveScenario == Scenario.Download ? _downloadSteps :  ((ActiveScenario == Scenario.OpenLocal) ? _openSteps : _updateSteps);
            Steps = new ObservableCollection<string>();

            foreach (var s in stepKeys)
            {
                Steps.Add((string)App.Current.Resources[s]);
            }
        }

        /// <summary>
        /// Sets the title from ActiveScenario. Pages can override this to refresh more state when
        /// they are shown.
        /// </summary>
        public virtual void Update()
        {
            string titleStr = "";
            switch (ActiveScenario)
            {
                case Scenario.Download:
                    titleStr = "DownloadMapTitle";
                    break;
                case Scenario.OpenLocal:
                    titleStr = "SendBackTitle";
                    break;
                case Scenario.LkSolberia:
                    titleStr = "OpenSolberiaMap";
                    break;
                case Scenario.Update:
                    titleStr = "ConvertMap";
                    break;
                case Scenario.Create:
                    titleStr = "CreateMap";
                    break;
            }
            Title = (string)App.Current.Resources[titleStr];
        }
        protected bool DownloadMapFromController()
        {
            // A path that is already set is reused, so a retry after a failed file download writes
            // to the same temporary file.
            if (string.IsNullOrEmpty(_mapInstance.FullPath))
            {
                if (MapType == ControllerType.EZeissCAA)
                {
                    // A Zeiss map is a folder, so a new temporary folder is created under the save
                    // directory. Other types get a temporary file path with the extension for
                    // their type.
                    _mapInstance.FullPath = Utils.GetSaveDir() + Utils.GenerateTempFolderName();
                    Utils.CreateFolder(_mapInstance.FullPath);
                }
                else
                {
                    _mapInstance.FullPath = Utils.GenerateTempFullPath(Utils.GetExtensionPerType(MapType));
                }
            }

            // The download goes through the connection type from GetConnectionType, which may
            // first restore the saved details from connections.ini.
            bool success = _mapInstance.DownloadFromController(MapType, GetConnectionType());

            if (success)
            {
                _mapData = _mapInstance.ReadMapfile(MapType);

                // A download that transfers the map but cannot be read still counts as a failure,
                // and _mapData keeps the result that failed to read.
                success = _mapData.readingSucceed;

                if (success)
                {
                    if (MapType == ControllerType.EZeissCAA)
                    {
                        // After a good Zeiss read, FullPath keeps only the directory part of the
                        // path and ends with a backslash, so later steps treat the map as a
                        // folder.
                        _mapInstance.FullPath = Path.GetDirectoryName(_mapInstance.FullPath) + "\\";
                    }
                    // The backup goes where OpenMap's backup goes and IsBackupExist looks. A copy
                    // already there is kept; the failure is only logged, and the download still
                    // counts as successful.
                    SaveBackup();
                }
                else
                {
                    var failMsg = MapType == ControllerType.EZeissCAA ? "ZeissReadMapFailed" : "ReadMapFailed";
                    var error = (string)App.Current.Resources[failMsg];
                    _mapInstance.ErrorMessage = error;
                    Logger.Error(error);
                }
            }
            else
            {
                Logger.Error("Download map failed :" + _mapInstance.ErrorMessage);
                // A failed Zeiss download removes its temporary folder and clears the path, so the
                // next attempt creates a new folder.
                if (MapType == ControllerType.EZeissCAA)
                {
                    Utils.DeleteFolder(_mapInstance.FullPath);
                    _mapInstance.FullPath = string.Empty;
                }
            }
            return success;
        }
        protected void SetParameters(ConnectionType connectionType, string ipAddress, string comPort, int baudRate)
        {
            _mapInstance.SetParameters(connectionType, ipAddress, comPort, baudRate, MapType, Utils.GetDCActivateType());
        }
        protected bool Dummy() { return true; }
        protected ConnectionType GetConnectionType()
        {
            // Order of precedence: details this page already loaded, then details restored from
            // connections.ini, then a default derived from Model. The default for the B3C/FB2
            // models depends on UseRs2, and unknown models get NOT_INIT, which SendMapToController
            // refuses.
            if (!_hasConnectionDetails && !RestoreConnectionDetails())
            {
                switch (Model)
                {
                    case ControllerModel.BS_DC_FDC:
                    case ControllerModel.DEA_DC_FDC_RC1:
                        _connectionDetails.ConType = ConnectionType.EConnectionTypeTCPIP_DC;
                        break;
                    case ControllerModel.BS_B3C_FB2:
                    case ControllerModel.DEA_B3C_FB2:
                        _connectionDetails.ConType = _connectionDetails.UseRs2 ? ConnectionType.Rs232 : ConnectionType.Ftp;
                        break;
                    case ControllerModel.CMMC:
                        _connectionDetails.ConType = ConnectionType.Ftp2;
                        break;
                    case ControllerModel.UC100:
                    case ControllerModel.UC200:
                        _connectionDetails.ConType = ConnectionType.MitutoyoFtp;
                        break;
                    case ControllerModel.UC400:
                        _connectionDetails.ConType = ConnectionType.UC400;
                        break;
                    case ControllerModel.Zeiss:
                        _connectionDetails.ConType = ConnectionType.Zeiss;
                        break;
                    default:
                        _connectionDetails.ConType = ConnectionType.NOT_INIT;
                        break;
                }
            }
            return _connectionDetails.ConType;
        }

        protected bool RestoreConnectionDetails()
        {
            // The flag is cleared first, so any path that does not find a usable entry returns
            // false. With no map data, the lookup is skipped entirely.
            _hasConnectionDetails = false;
            if (_mapData != null)
            {
                string machineNum = "NoMachineNum";
                if (_mapData != null && (!string.IsNullOrEmpty(_mapData.machineNum)))
                {
                    machineNum = _mapData.machineNum;
                }
                // The ini section is the MapType name without its first character, and the key is
                // the map's machine number, or "NoMachineNum" when the map has none.
                string oldValue = IniParser.Load(Utils.GetSaveDir() + "connections.ini", MapType.ToString().Substring(1), machineNum);
                if (!string.IsNullOrEmpty(oldValue))
                {
                    string[] conParams = oldValue.Split(',');

                    //checking the controller model 
                    if (conParams[0] == Model.ToString() ||
                        (Array.IndexOf(typesMitutoyo, conParams[0]) >= 0))
                    {
                        if (conParams.Length > 1)
                        {
                            // The entry is accepted when its first field matches the current Model
                            // or is any Mitutoyo model name. For TCPIP the address is field 2, and
                            // the connection type comes from the current Model, not from the saved
                            // model name.
                            if (conParams[1] == "TCPIP")
                            {
                                _connectionDetails.Ip = conParams[2];
                                _connectionDetails.ConType = Model == ControllerModel.Zeiss ? ConnectionType.Zeiss : ((Model == ControllerModel.BS_DC_FDC || Model == ControllerModel.DEA_DC_FDC_RC1) ? ConnectionType.EConnectionTypeTCPIP_DC : ConnectionType.Ftp);

                                _hasConnectionDetails = true;
                            }
                            else if (conParams[1] == "RS232")
                            {
                                _connectionDetails.UseRs2 = true;
                                _connectionDetails.Port = conParams[3];
                                int baudRate;
                                // The baud rate is parsed with the current culture. If parsing
                                // fails, Bps keeps its earlier value and the connection is still
                                // marked RS232. Index 3 holds the port and index 5 the rate,
                                // matching "Model,RS232,Port,COM1,BPS,9600" split on commas.
                                if (Int32.TryParse(conParams[5], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out baudRate))
                                {
                                    _connectionDetails.Bps = baudRate;
                                }
                                _connectionDetails.ConType = ConnectionType.Rs232;
                                _hasConnectionDetails = true;
                            }
                        }
                        else if (Array.IndexOf(typesMitutoyo, conParams[0]) >= 0)
                        {
                            // A single-field entry naming a Mitutoyo model also sets Model from
                            // that name. For example, "UC200" has index 2, which gives MitutoyoFtp
                            // and Model UC200.
                            var mitutoyoIndex = Array.IndexOf(typesMitutoyo, conParams[0]);
                            switch (mitutoyoIndex)
                            {
                                case 0:
                                    _connectionDetails.ConType = ConnectionType.Ftp2;
                                    Model = ControllerModel.CMMC;
                                    break;
                                case 1:
                                case 2:
                                    _connectionDetails.ConType = ConnectionType.MitutoyoFtp;
                                    Model = mitutoyoIndex==1? ControllerModel.UC100:ControllerModel.UC200;
                                    break;
                                case 3:
                                    _connectionDetails.ConType = ConnectionType.UC400;
                                    Model = ControllerModel.UC400;
                                    break;
                            }
                            _hasConnectionDetails = true;
                        } 
                    }

                }
            }
            return _hasConnectionDetails;
        }

        /// <summary>
        /// Builds the text that RestoreConnectionDetails reads back, starting with the model name
        /// and a comma. TCPIP gives "Model,TCPIP,address", which puts the address in field 2.
        /// </summary>
        protected void CreateConnectionString(out string value)
        {
            value = Model + ",";
            if (_connectionDetails.UseRs2)
            {
                value = value + "RS232" + ",Port," + _connectionDetails.Port + ",BPS," +
                        _connectionDetails.Bps;
            }
            else if (MapType == ControllerType.Mitutoyo)
            {
                // For a Mitutoyo map with no RS232, the trailing comma is dropped, leaving only
                // the model name. For example, CMMC gives "CMMC", which RestoreConnectionDetails
                // reads as a single-field entry and maps to Ftp2.
                value = value.Substring(0, value.Length - 1);
            }
            else
            {
                value = value + "TCPIP" + "," + _connectionDetails.Ip;
            }
            Logger.Info(value);
        }
        /// <summary>
        /// Returns an open-file dialog filter of "description|pattern" pairs for the current
        /// MapType. Mixed and any type not listed get the combined pattern.
        /// </summary>
        protected static String GetTypeExtension()
        {
            string ext;
            switch (MapType)
            {
                case ControllerType.Mitutoyo:
                    ext = "Mitutoyo files (*.mit)|*.mit";
                    break;
                case ControllerType.MitutoyoC:
                    ext = "Mitutoyo C files (*.c)|*.c";
                    break;
                case ControllerType.Solberia:
                    ext = "Solberia files (*.vo2)|*.vo2";
                    break;
                case ControllerType.LkSolberia:
                    ext = "LK files (*.dat)|*.dat";
                    break;
                case ControllerType.EHexagonBSDEA:
                    ext = "DEA |*.dat;*.bin|Brown & Sharpe files|*.dat;*.bin";
                    break;
                case ControllerType.EZeissCAA:
                    ext = "Zeiss files (*.caa)|*.caa";
                    break;
                case ControllerType.EasyCmm:
                    ext = "EasyCMM files (*.map)|*.map";
                    break;
                case ControllerType.EZeissY:
                    ext = "Zeiss Y files (*.*)|*.*";
                    break;
                case ControllerType.Renishaw:
                    ext = "Renishaw files (*.gecs)|*.gecs";
                    break;
                default:  //mixed 
                    ext = "All map formats|*.mit;*.dat;*.vo2;*.caa";
                    break;
            }
            return ext;
        }
        /// <summary>
        /// The map read becomes the wizard's map, so the editor opened after it shows this map.
        /// </summary>
        protected bool ConvertMap()
        {
            var mapData = _mapInstance.ReadMapfile(MapType);
            if (mapData == null || !mapData.readingSucceed)
                return false;
            _mapData = mapData;
            return true;
        }

        protected bool GetDownloadedMap()
        {
            bool bChosen = false;

            if (!string.IsNullOrEmpty(_mapInstance.FullPath))
            {
                // A map already opened, as a folder or as a file, is taken as it is.
                bChosen = Directory.Exists(_mapInstance.FullPath) || File.Exists(_mapInstance.FullPath);
            }
            if (!bChosen)
            {
                var selectedPath = string.Empty;
                // A negative result from the file dialog ends the call without changing FullPath.
                if (Utils.OpenFile(GetTypeExtension(), ref selectedPath) < 0)
                    return false;

                _mapInstance.FullPath = selectedPath;
            }

            var mapData = _mapInstance.ReadMapfile(MapType);

            if (mapData != null && mapData.readingSucceed)
            {
                // A Mixed or Hexagon selection is replaced by the type the reader detected in the
                // file, so later saving and sending use that concrete type.
                if (MapType == ControllerType.Mixed || MapType == ControllerType.EHexagonBSDEA)
                {
                    MapType = (ControllerType)mapData.mapFileType;
                }
                _mapData = mapData;
                return true;
            }
            else
            {
                Logger.Fatal("Reading map failed: " + _mapInstance.ErrorMessage);

                return false;
            }
        }

        protected bool SendMapToController()
        {
            var connectionType = GetConnectionType();
            // Short-circuits in order: a demo license or an uninitialised connection type stops
            // the call before anything is sent.
            bool success = !IsDemoLicense() && connectionType != ConnectionType.NOT_INIT && _mapInstance.SendMapToController(MapType, connectionType);
            if (!success)
            {
                Logger.Fatal("Send map failed: " + _mapInstance.ErrorMessage);
            }
            return success;
        }
        protected bool SaveMap()
        {
            // reading editor map from drive if it was not copied to the project.
            if (_mapData == null)
            {
                _mapData = _mapInstance.ReadMapfile(MapType);
                if (_mapData == null || !_mapData.readingSucceed)
                {
                    Logger.Fatal("Reading map failed (from Save): " + _mapInstance.ErrorMessage);
                    return false;
                }
            }

            // A demo license makes the save count as failed without calling Map.SaveMap. The
            // result is kept in m_mapSaved for other pages.
            var success = !IsDemoLicense() && _mapInstance.SaveMap(_mapData, MapType, ref m_changedParametersList);
            m_mapSaved = success;

            if (!success)
            {
                Logger.Fatal("Save map failed: " + _mapInstance.ErrorMessage);
            }
                        

            // A successful save clears the unsaved-editor flag. A failed save leaves it as it was.
            m_editorChanged = !success && m_editorChanged; //first check if editor has some changes

            return success;
        }

        public virtual bool AskForSave()
        {
            return true;
        }

        public static bool HasLic(ref int options, ref string error)
        {
            var hasLic = _mapInstance.HasLicense(ref options, ref error);
            return hasLic;
        }
        public static bool IsDemoLicense()
        {
            return _mapInstance.IsDemoLicense();
        }
        public static bool GetLic(ref string un, ref string em, ref string error)
        {
            var hasLic = _mapInstance.GetLicense(ref un, ref em);
            return hasLic;
        }
        protected static bool StartEditor()
        {
            // The editor gets the shared Map, the map data, the model and the scenario, so any
            // changes it makes act on the same Map object the wizard uses.
            var ctrlWindow = new EditorWindow(MapType, _mapInstance, _mapData, Model, ActiveScenario);

            // First throws when no MainWindow is open. The wizard view model is taken from that
            // window's DataContext so its buttons can be enabled again afterwards.
            MainWindow mainWindow = App.Current.Windows.OfType<MainWindow>().First();


            XmViewModelWizardMain wizard = (XmViewModelWizardMain)mainWindow.DataContext;

            // When isOpened is already set, no dialog is shown, but the results of this editor
            // window are still merged below.
            if (isOpened == false)
            {
                try
                {
                    isOpened = true;
                    ctrlWindow.ShowDialog();
                }
                catch (COMException exception)
                {
                    int exIcode = exception.ErrorCode;
                    //1008; ->when  doubleclick on the wpf button
                }
                finally
                {
                    // Also after a failed ShowDialog, so the editor can be opened again.
                    wizard.EnableBtns = true;
                    isOpened = false;
                }
            }



            // The flag only ever turns on here. Changed parameters collect across editor sessions,
            // and Distinct keeps the first occurrence of each name in its original order.
            m_editorChanged |= ctrlWindow.WasSavedAtLeastOnce();
            m_changedParametersList.AddRange(ctrlWindow.GetChangedParamsList());
            m_changedParametersList = m_changedParametersList.Distinct().ToList();
            return ctrlWindow.WasSavedAtLeastOnce();
        }
        public bool SaveBackup()
        {
            try
            {
                // A folder map is backed up as a folder, a file map as a file.
                if (Directory.Exists(_mapInstance.FullPath))
                {
                    SaveBackupFolder();
                }
                else
                {
                    SaveBackupFile();
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return false;
            }
        }
        private void SaveBackupFile()
        {
            var extension = Path.GetExtension(_mapInstance.FullPath);
            var backupFolderName = GenerateBackupFolderPath();
            Directory.CreateDirectory(backupFolderName);
            backupFolderName += Path.GetFileNameWithoutExtension(_mapInstance.FullPath) + extension;
            // File.Copy does not overwrite, so an existing backup makes it throw. SaveBackup
            // catches that and returns false.
            File.Copy(_mapInstance.FullPath, backupFolderName);
        }

        /// <summary>
        /// Builds the same path that SaveBackupFolder or SaveBackupFile would use, and checks for a
        /// folder or a file to match the current map.
        /// </summary>
        protected bool IsBackupExist()
        {
            var isDir = Directory.Exists(_mapInstance.FullPath);
            var extension = Path.GetExtension(_mapInstance.FullPath);
            var backupFolderName = GenerateBackupFolderPath();
            backupFolderName += isDir ? "" : Path.GetFileNameWithoutExtension(_mapInstance.FullPath) + extension;
            return isDir ? Directory.Exists(backupFolderName): File.Exists(backupFolderName);
        }

        protected string GenerateBackupFolderPath()
        {
            var machineNum = _mapData?.machineNum ?? "";
            // The path has the form backup dir + MapType name without its first character +
            // machine number + four-digit current year, ending in a backslash. Because the year is
            // part of the path, a backup made in an earlier year is not found by IsBackupExist.
            var backupFolderName = Utils.GetBackupDir() + MapType.ToString().Substring(1) + @"\" + machineNum + @"\" + DateTime.Now.ToString(@"yyyy", CultureInfo.InvariantCulture) + "\\";
            return backupFolderName;
        }

        private void SaveBackupFolder()
        {
            // The folder is created first, so the copy has a target even for a machine or year not
            // seen before.
            var backupFolderName = GenerateBackupFolderPath();
            Directory.CreateDirectory(backupFolderName);
            Utils.CopyFolder(_mapInstance.FullPath, backupFolderName, false);
        }
    }

}
