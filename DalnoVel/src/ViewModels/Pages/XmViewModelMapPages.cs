/*
 * Three wizard page view models let the user pick a map type, create a new map grid, and open an
 * existing map file or folder. The select page sets MapType and NextPage from the active scenario
 * and a numbered button. The create page builds an axis table from start, end and step ranges,
 * saves it to a temporary path and starts the editor. The open page asks for a file or folder,
 * checks that it has content, loads the map and chooses the next page from the scenario and map
 * type. The pages share state through members such as MapType, Model, NextPage, ActiveScenario and
 * _mapInstance. Their properties do not notify on set, so each change is followed by an explicit
 * OnPropertyChanged call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using DalnoVel.Commands;
using static DalnoVel.Commands.Globals;
using DalnoVel.Utils;
using DalnoVel.ViewModels.Pages.Base;
using DalnoVelWrapper;
using static DalnoVel.Utils.Utils;
using static DalnoVel.Utils.ViewModelMessages;
using static DalnoVel.ViewModels.Pages.Base.XmViewModelPageBase;

namespace DalnoVel.ViewModels.Pages
{
    /// <summary>
    /// Opens a file or folder chosen by the user and loads it as a map. It then shows a success or
    /// failure state with matching brushes, icon and text.
    /// </summary>
    internal class XmViewModelOpenMapPage : XmViewModelPageBase
    {
        /// <summary>
        /// Set to true only when the chosen file or folder has content. It is cleared at the start
        /// of every Update and again when loading fails, and IsPageValid returns it.
        /// </summary>
        private bool _success;

        /// <summary>
        /// These are plain auto-properties, so each assignment must be followed by
        /// OnPropertyChanged with the property name, or the view keeps showing the old value.
        /// </summary>
        public Brush StatusBrush { get; set; }
        public Brush StatusColor { get; set; }
        public string Icon { get; set; }
        public string Text { get; set; }
        public Visibility ShowButton { get; set; }
        public bool EnableButton { get; set; }

        /// <summary>
        /// A new relay command is built every time this property is read.
        /// </summary>
        public ICommand SaveBackupCommand => new XmRelayCommand(SaveBackup);

        /// <summary>
        /// Calls the parameterless SaveBackup overload. Only when it returns true does the text
        /// switch to the saved message and the button get disabled, so the page cannot start a
        /// second backup.
        /// </summary>
        private void SaveBackup(object obj)
        {
            if (SaveBackup())
            {
                Text = (string)Application.Current.Resources["SaveSuccess"];
                EnableButton = false;
                OnPropertyChanged("Text");
                OnPropertyChanged("EnableButton");
            }
        }

        /// <summary>
        /// Starts in the same warning state that Update resets to, with the backup button hidden
        /// but enabled.
        /// </summary>
        public XmViewModelOpenMapPage()
        {
            Progress = 30;
            SetValues("DisclaimerBrush", "DisclaimerColor", "/Assets/warning-icon.png", null, "OpenMap");
            ShowButton = Visibility.Collapsed;
            EnableButton = true;
            OnPropertyChanged("ShowButton");
            OnPropertyChanged("EnableButton");
        }

        /// <summary>
        /// Each argument except icon is a resource key looked up in the application resources. A
        /// null text gives an empty string, with no lookup.
        /// </summary>
        private void SetValues(string brush, string color, string icon, string text, string subtitle)
        {
            StatusBrush = (Brush)Application.Current.Resources[brush];
            StatusColor = (Brush)Application.Current.Resources[color];
            Icon = icon;
            Text = text == null ? "" : (string)Application.Current.Resources[text];
            Subtitle = (string)Application.Current.Resources[subtitle];
            OnPropertyChanged("StatusBrush");
            OnPropertyChanged("StatusColor");
            OnPropertyChanged("Icon");
            OnPropertyChanged("Text");
        }

        /// <summary>
        /// Each visit resets to the warning state, then prompts for a map and loads it. The prompt
        /// is a folder for Sucofind, FolderMap and EZeissCAA, and a file for every other type.
        /// </summary>
        public override void Update()
        {
            base.Update();
            _success = false;
            ShowButton = Visibility.Collapsed;
            SetValues("DisclaimerBrush", "DisclaimerColor", "/Assets/warning-icon.png", null, "OpenMap");
            if (MapType == ControllerType.Sucofind || MapType == ControllerType.FolderMap || MapType == ControllerType.EZeissCAA) OpenFolder();
            else
            {
                string ext = GetTypeExtension();
                OpenFile(ext);
            }

            // The && stops GetDownloadedMap from running when the pick already failed, so a
            // cancelled or empty selection never loads.
            if (_success && GetDownloadedMap())
            {
                SetValues("SuccessBrush", "SuccessDark", "/Assets/success-icon.png", "BackupSubtitle", "OpenMapSuccess");
                ShowButton = Visibility.Visible;
                RestoreConnectionDetails();
                // The backup button is shown after a successful load but enabled only while no
                // backup exists yet.
                EnableButton = !IsBackupExist();
                OnPropertyChanged("ShowButton");
                OnPropertyChanged("EnableButton");
                if (ActiveScenario == Scenario.OpenLocal) RestoreConnectionDetails();
                // NextPage is chosen only on success. On failure it keeps its earlier value, and
                // that value is what the debug line below logs.
                SetNextPage();
                XmLogger.Logger.Info("Current page: 14 ,Message: OpenMapSuccess");
            }
            else
            {
                // Cleared here because _success can still be true from a good pick when the load
                // itself failed.
                _success = false;
                string failMessage, failSubtitle;
                if (MapType == ControllerType.Sucofind || MapType == ControllerType.FolderMap || MapType == ControllerType.EZeissCAA)
                {
                    failMessage = "OpenMapFolderFailure";
                    failSubtitle = "OpenMapFolderFailureSubtitle";
                }
                else
                {
                    failMessage = "OpenMapFailure";
                    failSubtitle = "OpenMapFailureSubtitle";
                }
                // The failure subtitle key goes into the text slot and the failure message key
                // into the subtitle slot, which matches SetValues' parameter order.
                SetValues("FailureBrush", "FailureDark", "/Assets/error-icon.png", failSubtitle, failMessage);
                XmLogger.Logger.Error("Current page: 14 ,Message: " + failMessage);
            }
            XmLogger.Logger.Debug("Current page: 14 ,Next page: " + (int)NextPage);
        }

        /// <summary>
        /// Shows a folder dialog that starts in the stored MapFolder, or in the executable's
        /// directory when that entry is missing or no longer exists.
        /// </summary>
        private void OpenFolder()
        {
            var dlg = new FolderSelectDialog
            {
                InitialDirectory = GetEntry("MapFolder"),
                Title = "Select a folder"
            };

            if (dlg.InitialDirectory == null || !Directory.Exists(dlg.InitialDirectory))
            {
                // Location is the assembly file's path, and the next line trims it to its
                // directory.
                dlg.InitialDirectory = Assembly.GetExecutingAssembly().Location;
                dlg.InitialDirectory = Path.GetDirectoryName(dlg.InitialDirectory);
            }
            // Passing the main window's handle makes the dialog open as its child.
            IntPtr owner = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            // A cancel or blank selection sends GoBack instead of showing a failure, and _success
            // stays false from the reset in Update.
            if (dlg.Show(owner) && !string.IsNullOrWhiteSpace(dlg.FileName))
            {
                try
                {
                    // A folder counts only if it or any subfolder holds at least one file;
                    // subfolders that cannot be read are skipped. Any exception counts as failure.
                    _success = Directory.EnumerateFiles(dlg.FileName, "*", new EnumerationOptions { RecurseSubdirectories = true, AttributesToSkip = 0 }).Any();
                }
                catch
                {
                    _success = false;
                }
                if (_success)
                {
                    // The parent of the chosen folder is stored, so the next dialog opens one
                    // level up. For example, choosing C:\Maps\Run1 stores C:\Maps.
                    StoreSettings("MapFolder", Path.GetDirectoryName(dlg.FileName));
                    _mapInstance.FullPath = dlg.FileName;
                }
            }
            else Mediator.Instance.NotifyColleagues(GoBack, 0);
        }

        /// <summary>
        /// A negative result from the helper means no file was picked, and the chosen path comes
        /// back through ref.
        /// </summary>
        private void OpenFile(string ext)
        {
            string path = string.Empty;
            int res = DalnoVel.Utils.Utils.OpenFile(ext, ref path);
            if (res >= 0)
            {
                string createdMapExt = Path.GetExtension(path);
                // For EZeissY, only a file without an extension is accepted. Any extension marks
                // the pick as failed.
                if (MapType == ControllerType.EZeissY && createdMapExt != string.Empty) _success = false;
                else
                {
                    // An empty file, or one that cannot be read (locked, denied or gone), is
                    // treated as a failed open.
                    try
                    {
                        // The whole file is read into memory only to test that it is not empty.
                        _success = !string.IsNullOrEmpty(File.ReadAllText(path));
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        _success = false;
                    }
                    if (_success)
                    {
                        _mapInstance.FullPath = path;
                        // File picks store their directory under MapDir, a different key from the
                        // MapFolder key used by folder picks.
                        StoreSettings("MapDir", Path.GetDirectoryName(_mapInstance.FullPath));
                        if (MapType == ControllerType.EHexagonBSDEA)
                        {
                            // For EHexagonBSDEA, a helper result of 1 selects Type4 and any other
                            // non-negative result selects Type5.
                            Model = res == 1 ? ControllerModel.Type4 : ControllerModel.Type5;
                        }
                    }
                }
            }
            else Mediator.Instance.NotifyColleagues(GoBack, 0);
        }

        /// <summary>
        /// The Update scenario always leads to the map editor. Otherwise DoubleLk and Qisda lead to
        /// the disclaimer and the other listed types to calibration type. Types with no case, such
        /// as External and FolderMap, leave NextPage unchanged.
        /// </summary>
        private void SetNextPage()
        {
            if (ActiveScenario == Scenario.Update) NextPage = PageIndexes.EditMapPageIndex;
            else switch (MapType)
            {
                case ControllerType.Mitutoyo:
                    NextPage = PageIndexes.CalibTypePageIndex;
                    break;
                case ControllerType.VW63:
                case ControllerType.VW64:
                case ControllerType.EHexagonBSDEA:
                    NextPage = PageIndexes.CalibTypePageIndex;
                    break;
                case ControllerType.DoubleLk:
                    NextPage = PageIndexes.DisclaimerPageIndex;
                    break;
                case ControllerType.Qisda:
                    NextPage = PageIndexes.DisclaimerPageIndex;
                    break;
                case ControllerType.EZeissCAA:
                    NextPage = PageIndexes.CalibTypePageIndex;
                    break;
                case ControllerType.LkSolberia:
                    NextPage = PageIndexes.CalibTypePageIndex;
                    break;
                case ControllerType.Sucofind:
                    NextPage = PageIndexes.CalibTypePageIndex;
                    break;
                case ControllerType.EZeissY:
                    NextPage = PageIndexes.CalibTypePageIndex;
                    break;
                case ControllerType.Mirror:
                    NextPage = PageIndexes.CalibTypePageIndex;
                    break;
                case ControllerType.MapFile:
                    NextPage = PageIndexes.CalibTypePageIndex;
                    break;
            }
        }

        internal override bool IsPageValid()
        {
            return _success;
        }

        public override string DisplayName => "Configuration";
    }

    /// <summary>
    /// Collects start, end and step values for three axes, builds an empty map from them and opens
    /// it in the editor.
    /// </summary>
    internal class XmViewModelCreateMapPage : XmViewModelPageBase
    {
        /// <summary>
        /// Lists every ControllersList value for binding, and the enumeration is rebuilt on each
        /// read.
        /// </summary>
        public IEnumerable<ControllersList> Controllers => Enum.GetValues(typeof(ControllersList)).Cast<ControllersList>();

        public double XStart { get; set; }
        public double XEnd { get; set; }
        public double XStep { get; set; }
        public double YStart { get; set; }
        public double YEnd { get; set; }
        public double YStep { get; set; }
        public double ZStart { get; set; }
        public double ZEnd { get; set; }
        public double ZStep { get; set; }

        public ICommand OpenEditorCommand => new XmRelayCommand(StartEditor);

        public XmViewModelCreateMapPage()
        {
            Progress = 10;
            HelpPageIndex = 7;
            SelectedType = ControllerType.Mitutoyo;
            // The chained assignment sets all nine range values to 0.
            XStep = XEnd = XStart = YStep = YEnd = YStart = ZStep = ZEnd = ZStart = 0;
        }

        /// <summary>
        /// The order matters. MapType must be set before CreateMap saves under SelectedType, and
        /// the map file must exist before StartEditor opens it.
        /// </summary>
        public void StartEditor(object o)
        {
            MapInitData emdata = new MapInitData
            {
                StartX = XStart,
                StepX = XStep,
                EndX = XEnd,
                YStart = YStart,
                YStep = YStep,
                YEnd = YEnd,
                ZStart = ZStart,
                ZStep = ZStep,
                ZEnd = ZEnd
            };
            MapType = SelectedType;
            CreateMap(emdata);
            StartEditor();
            Progress = 40;
        }

        /// <summary>
        /// The row count is the step count of the shortest axis, truncated. For example, X 0 to 10
        /// by 2 gives 5, Y 0 to 6 by 1 gives 6 and Z 0 to 9 by 3 gives 3, so size is 3.
        /// </summary>
        private void CreateMap(MapInitData md)
        {
            EditorMapFile editorMap = new EditorMapFile();
            double xSize = (md.EndX - md.StartX) / md.StepX;
            double ySize = (md.YEnd - md.YStart) / md.YStep;
            double zSize = (md.ZEnd - md.ZStart) / md.ZStep;
            int size = (int)Math.Min(xSize, Math.Min(ySize, zSize));
            // All 24 slots get an empty list first; the six operations of each axis (X 0-5, Y 6-11,
            // Z 12-17) are filled below with its positions, so every column of the editor has
            // cells to keep what is typed into it.
            editorMap.axisOperation = new MeasurementMachineData[24];
            for (int i = 0; i < editorMap.axisOperation.Length; i++)
            {
                editorMap.axisOperation[i] = new MeasurementMachineData();
                editorMap.axisOperation[i].dataItem = new List<MeasurementAxisData>();
            }
            // Row i holds start plus i steps on each axis. With the example above, that is X 0, 2,
            // 4, Y 0, 1, 2 and Z 0, 3, 6. Slots 18 to 23 keep their empty lists.
            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    MeasurementAxisData x = new MeasurementAxisData();
                    x.position = md.StartX + md.StepX * i;
                    // The same position is added to all six operations of the axis, in a separate
                    // object for each.
                    editorMap.axisOperation[j].dataItem.Add(x);
                    MeasurementAxisData y = new MeasurementAxisData();
                    y.position = md.YStart + md.YStep * i;
                    editorMap.axisOperation[6 + j].dataItem.Add(y);
                    MeasurementAxisData z = new MeasurementAxisData();
                    z.position = md.ZStart + md.ZStep * i;
                    editorMap.axisOperation[12 + j].dataItem.Add(z);
                }
            }
            // The temporary path gets the extension of the selected type. SaveMap receives
            // m_changedParametersList by ref, so it may update it.
            _mapInstance.FullPath = GenerateTempFullPath(GetExtensionPerType(SelectedType));
            _mapInstance.SaveMap(editorMap, SelectedType, ref m_changedParametersList);
            // The editor reads the new map from its path, not a map read before.
            _mapData = null;
        }

        internal override bool IsPageValid()
        {
            return IsDataValid();
        }

        /// <summary>
        /// Returns true for any input, so this page always passes validation.
        /// </summary>
        private bool IsDataValid()
        {
            return true;
        }

        public override string DisplayName => "CreateMap";
    }

    /// <summary>
    /// Shows the map-type buttons that fit the active scenario, marks the one matching MapType, and
    /// turns a button choice into MapType, Model and NextPage.
    /// </summary>
    internal class XmViewModelSelectMapPage : XmViewModelPageBase
    {
        public string MapTitle
        {
            get
            {
                // The Download scenario gets its own title, and every other scenario gets the
                // open-local title.
                return (string)Application.Current.Resources[(ActiveScenario == Scenario.Download) ? "DownloadMapSubTitle" : "OpenLocalMapTitle"];
            }
        }

        public Visibility Show2Buttons
        {
            get
            {
                // Uses Hidden, which keeps the buttons' layout space, while the other two groups
                // use Collapsed.
                return (ActiveScenario == Scenario.LkSolberia || ActiveScenario == Scenario.Update) ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Visibility Show4Buttons
        {
            get
            {
                return (ActiveScenario == Scenario.Download || ActiveScenario == Scenario.OpenLocal || ActiveScenario == Scenario.Update) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility ShowAllButtons
        {
            get
            {
                return (ActiveScenario == Scenario.Update) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The first button also shows as selected when no type is set yet.
        /// </summary>
        public bool RButton1 => MapType == ControllerType.Undefined || MapType == ControllerType.Mitutoyo;
        public bool RButton2 => MapType == ControllerType.DoubleLk;
        public bool RButton3 => MapType == ControllerType.EHexagonBSDEA;
        public bool RButton4 => MapType == ControllerType.EZeissCAA;
        public bool RButton5 => MapType == ControllerType.LkSolberia;
        public bool RButton6 => MapType == ControllerType.Sucofind;
        public bool RButton7 => MapType == ControllerType.Mirror;
        public bool RButton8 => MapType == ControllerType.EZeissY;
        public bool RButton9 => MapType == ControllerType.External;
        public bool RButton10 => MapType == ControllerType.Qisda;
        public bool RButton11 => MapType == ControllerType.MapFile;

        public ICommand ChooseCMMCommand => new XmRelayCommand(OnChooseCMM);

        public XmViewModelSelectMapPage()
        {
            HelpPageIndex = 1;
            Progress = 10;
            // Update runs here so MapType, Model and NextPage have scenario defaults before the
            // page is first shown.
            Update();
        }

        private void OnChooseCMM(object num)
        {
            // The parameter must be a string holding an integer in the current culture. A trailing
            // decimal part of zeros is accepted, but a fractional value throws. Numbers outside 1
            // to 11 leave MapType and NextPage unchanged.
            switch (int.Parse((string)num, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture))
            {
                case 1:
                    MapType = ControllerType.Mitutoyo;
                    NextPage = PageIndexes.SelectMapTypePageIndex;
                    break;
                case 2:
                    MapType = ControllerType.DoubleLk;
                    NextPage = PageIndexes.DisclaimerPageIndex;
                    break;
                case 3:
                    MapType = ControllerType.EHexagonBSDEA;
                    NextPage = PageIndexes.SelectMapTypePageIndex;
                    break;
                case 4:
                    MapType = ControllerType.EZeissCAA;
                    // EZeissCAA skips the connection-type page when connection details are already
                    // known, and it fixes the model to Zeiss.
                    NextPage = _hasConnectionDetails ? PageIndexes.OpenMapPageIndex : PageIndexes.ConnTypePageIndex;
                    Model = ControllerModel.Zeiss;
                    break;
                case 5:
                    MapType = ControllerType.LkSolberia;
                    NextPage = PageIndexes.OpenMapPageIndex;
                    break;
                case 6:
                    MapType = ControllerType.Sucofind;
                    NextPage = PageIndexes.OpenMapPageIndex;
                    break;
                case 7:
                    MapType = ControllerType.Mirror;
                    NextPage = PageIndexes.OpenMapPageIndex;
                    break;
                case 8:
                    MapType = ControllerType.EZeissY;
                    NextPage = PageIndexes.DisclaimerPageIndex;
                    break;
                case 9:
                    MapType = ControllerType.External;
                    NextPage = PageIndexes.OpenMapPageIndex;
                    break;
                case 10:
                    MapType = ControllerType.Qisda;
                    NextPage = PageIndexes.OpenMapPageIndex;
                    break;
                case 11:
                    MapType = ControllerType.MapFile;
                    NextPage = PageIndexes.OpenMapPageIndex;
                    break;
            }

            // In OpenLocal and Update, the next page is always the open-map page, whatever the
            // type-specific choice above.
            if (ActiveScenario == Scenario.OpenLocal || ActiveScenario == Scenario.Update) NextPage = PageIndexes.OpenMapPageIndex;
            XmLogger.Logger.Info("Map type: " + MapType);
            XmLogger.Logger.Debug("Current page: 1 ,Next page: " + (int)NextPage);
        }

        /// <summary>
        /// On each visit, resets the model and sets a default map type and next page for the
        /// scenario. Scenarios without a case keep their previous MapType and NextPage.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // The model is reset on every visit, so a Zeiss or DEA model chosen earlier does not
            // carry over.
            Model = ControllerModel.Undefined;
            switch (ActiveScenario)
            {
                case Scenario.OpenLocal:
                    MapType = ControllerType.Mitutoyo;
                    NextPage = PageIndexes.OpenMapPageIndex;
                    break;
                case Scenario.Download:
                    MapType = ControllerType.Mitutoyo;
                    NextPage = PageIndexes.SelectMapTypePageIndex;
                    break;
                case Scenario.LkSolberia:
                    MapType = ControllerType.LkSolberia;
                    NextPage = PageIndexes.OpenMapPageIndex;
                    break;
                case Scenario.Update:
                    MapType = ControllerType.Mitutoyo;
                    NextPage = PageIndexes.OpenMapPageIndex;
                    // Only this case assigns HelpPageIndex, so once an Update visit sets it to 15,
                    // later visits under other scenarios keep 15.
                    HelpPageIndex = 15;
                    break;
            }
        }

        internal override bool IsPageValid()
        {
            // Always valid, since Update and OnChooseCMM each leave a type and next page in place.
            return true;
        }

        public override string DisplayName => "Configuration";
    }
}
