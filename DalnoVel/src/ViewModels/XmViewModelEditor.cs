/*
 * Drives the map editor: it loads an EditorMapFile's axis operations into five grids (X, Y, Z, arm
 * banding and dual), edits whole columns by clipboard paste, sign reversal and zeroing, and copies
 * the grid strings back into the map on Apply before saving or converting. The constructor picks a
 * configuration, fills the grids and records one undo baseline per tab. Each later edit replaces
 * the current tab's collection with an edited copy and adds an undo step. Grid values are strings
 * with ten decimals, parsed in the current culture. Three change flags decide whether Back
 * prompts, and chart updates go out through the Mediator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DalnoVel.Commands;
using static DalnoVel.Commands.Globals;
using DalnoVel.Editor;
using DalnoVel.UIControls;
using DalnoVel.Utils;
using DalnoVelWrapper;
using Parameter = DalnoVel.Utils.Parameter;

namespace DalnoVel.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged so WPF bindings re-read the collections, headers and
    /// flags. OnPropertyChanged raises the event, and is called by hand after most assignments
    /// rather than by every property.
    /// </summary>
    public class XmViewModelEditor : INotifyPropertyChanged

    {
        /// <summary>
        /// Tab order of the editor. Its values 0 to 4 are the SelectedIndex values, and DoOperation
        /// casts SelectedIndex straight to this enum to pick the collection to edit, so the order
        /// must match the tabs.
        /// </summary>
        private enum ESelectedIndexEnum
        {
            E_X,
            E_Y,
            E_Z,
            E_ARM,
            E_DUAL
        };
        
        /// <summary>
        /// Read by OnApplyCommand and OnBackCommand. While invalidFlag is set, Apply is refused and
        /// a message is shown instead; the TenThousandValue text is used when tenThousandMsgFlag is
        /// also set.
        /// </summary>
        public  bool invalidFlag;
        public  bool tenThousandMsgFlag;
                
        /// <summary>
        /// _fromBackCommand is set to true in OnBackCommand right before CloseAction runs.
        /// </summary>
        public bool     _fromBackCommand;
        public double   _propGridMaxWidth;
        public double   _propGridMinWidth;
        
        private BaseMapConfiguration _config;
        private ObservableCollection<MapAxisXData> _xData;
        private ObservableCollection<ArmParameters> _aData;
        private ObservableCollection<MapAxisData> _yData;
        private ObservableCollection<MapAxisData> _zData;
        private ObservableCollection<MapAxisData> _dData;
        /// <summary>
        /// _selectedIndex is both the visible tab and the key of the undo history that Undo, Redo,
        /// CanUndo and CanRedo use, so each tab keeps its own history.
        /// </summary>
        private int _selectedIndex;
        /// <summary>
        /// These hold the delegates passed to Mediator.Instance.Register in the constructor:
        /// OnSendData for SendData and OnMapPropertyChanged for PropertyGridChanged.
        /// </summary>
        private Action<object> _sendData;
        private Action<object> _propertyChanged;
        /// <summary>
        /// The map being edited. The grids are filled from it and UpdateAxisData writes back into
        /// the same objects, so Apply changes this map in place before anything is saved.
        /// </summary>
        public EditorMapFile _mapData;
        private Map _nativeMap;
        /// <summary>
        /// Controller type used for units, saving and reloading. The constructor stores
        /// EHexagonBSDEA when given eMitutoyoQS44Y, and OnConvertCommand replaces it with NewType.
        /// </summary>
        public ControllerType _type;
        /// <summary>
        /// Filled by the undo manager during Apply and handed by ref to SaveMap in Save. Convert
        /// uses a list of its own instead.
        /// </summary>
        public List<string>     _changedParametersList = new List<string>();
        public XmUndoRedoManager _undoRedoManager = new XmUndoRedoManager();
        /// <summary>
        /// Magnitudes below 1e-11 count as zero. GET_DATA_VALUE snaps such values to 0.0, and
        /// FillArmData and FillDualData use the same bound to decide that a row is empty.
        /// </summary>
        private const double    TOLERANCE = 0.00000000001;
        /// <summary>
        /// The map index of each AData and DData row: the fill leaves empty rows out, and the
        /// update writes each row back to the index it was read from.
        /// </summary>
        private readonly List<int> _armRows = new List<int>();
        private readonly List<int> _dualRows = new List<int>();
        /// <summary>
        /// _wasChanged marks grid edits and _wasPropertyGridChanged marks property grid edits;
        /// OnBackCommand prompts while either is set. Apply clears both and sets _wasSaved and
        /// _wasSavedAtLeastOnce.
        /// </summary>
        public  bool            _wasChanged;
        public  bool            _wasPropertyGridChanged;
        public  bool            _wasSaved;
        public  bool            _wasSavedAtLeastOnce;
        
        #region Public properties

        /// <summary>
        /// One per ESelectedIndexEnum value. InitSteps records a baseline undo step for each tab
        /// index from 0 up to this count.
        /// </summary>
        private const int NUMBER_OF_AXES = 5;

        public double propGridMaxWidth
        {
            get { return _propGridMaxWidth; }
            set
            {
                _propGridMaxWidth = value;
                OnPropertyChanged("propGridMaxWidth");
            }
        }

        public double propGridMinWidth
        {
            get { return _propGridMinWidth; }
            set
            {
                _propGridMinWidth = value;
                OnPropertyChanged("propGridMinWidth");
            }
        }

        /// <summary>
        /// OnMenuCopyCommand and CheckClipboard set this to true and raise its change notification;
        /// the setter itself raises nothing.
        /// </summary>
        public bool CanExecuteMenuCommand { get; set; }

        /// <summary>
        /// Undo acts on the history of the current tab only. When Undo leaves zeroState true, every
        /// tab is back to the map as loaded and _wasChanged is cleared; _wasPropertyGridChanged is
        /// not touched.
        /// </summary>
        private void OnUndoCommand(object obj)
        {
            // zeroState starts true and Undo receives it by ref. When Undo clears it, _wasChanged
            // keeps its current value.
            bool zeroState = true;
            _undoRedoManager.Undo(this, _selectedIndex, ref zeroState);
            if (zeroState)
            {
                _wasChanged = false;
            }
            // The chart is redrawn from the restored collection. CanUndo and CanRedo are raised
            // after the undo, so the menu reflects the new history position.
            UpdateGraph();
            OnPropertyChanged("CanUndo");
            OnPropertyChanged("CanRedo");
        }

        /// <summary>
        /// Answers for the current tab only, since the history is keyed by _selectedIndex.
        /// </summary>
        public bool CanUndo
        {
            get
            {
                return _undoRedoManager.CanUndo(_selectedIndex);
            }
        }

        private void OnRedoCommand(object obj)
        {
            _undoRedoManager.Redo(this, _selectedIndex);
            UpdateGraph();
            OnPropertyChanged("CanUndo");
            OnPropertyChanged("CanRedo");
        }

        public bool CanRedo
        {
            get
            {
                return _undoRedoManager.CanRedo(_selectedIndex);
            }
        }

        /// <summary>
        /// Apply runs only when invalidFlag is clear. Otherwise the grid values stay unapplied, a
        /// modal message is shown and the message text is logged as an error.
        /// </summary>
        private void OnApplyCommand(object obj)
        {
            if (!invalidFlag)
            {
                Apply();
                XmLogger.Logger.Debug("Map changes Applied");
            }
            else
            {
                // TenThousandValue is chosen when tenThousandMsgFlag is set and InvalidValue
                // otherwise. The title is InvalidValueStr in both cases.
                String warningMsg = tenThousandMsgFlag ? (String)(Application.Current.Resources["TenThousandValue"]) : (String)(Application.Current.Resources["InvalidValue"]);

                var messageBox = new CustomMessageBoxWindow(warningMsg, (String)(Application.Current.Resources["InvalidValueStr"]), MessageBoxButton.OK, MessageBoxImage.Hand);
                var messageBox10K = new CustomMessageBoxWindow(warningMsg, (String)(Application.Current.Resources["InvalidValueStr"]), MessageBoxButton.OK, MessageBoxImage.Hand);

                if (tenThousandMsgFlag)
                {
                    messageBox10K.ShowDialog();
                } 
                else
                {
                    messageBox.ShowDialog();
                }
                
                XmLogger.Logger.Error(warningMsg);
            }

        }

        /// <summary>
        /// Chosen by InitConfig. It stays null for controller types InitConfig does not list, and
        /// for EHexagonBSDEA with a model other than the two named there; Apply tolerates this
        /// through Config?.Update.
        /// </summary>
        public DalnoVel.Editor.BaseMapConfiguration Config
        {
            get { return _config; }
            set
            {
                _config = value;
                OnPropertyChanged("Config");
            }
        }

        public ObservableCollection<MapAxisXData> XData
        {
            get { return _xData; }
            set
            {
                _xData = value; 
                OnPropertyChanged("XData");
            }
        }
        
        public ObservableCollection<MapAxisData> YData
        {
            get { return _yData; }
            set
            {
                _yData = value;
                OnPropertyChanged("YData");
            }
        }

        public ObservableCollection<MapAxisData> ZData
        {
            get { return _zData; }
            set
            {
                _zData = value;
                OnPropertyChanged("ZData");
            }
        }

        public ObservableCollection<ArmParameters> AData
        {
            get { return _aData; }
            set
            {
                _aData = value;
                OnPropertyChanged("AData");
            }
        }

        public ObservableCollection<MapAxisData> DData
        {
            get { return _dData; }
            set
            {
                _dData = value;
                OnPropertyChanged("DData");
            }
        }

        /// <summary>
        /// Setting the tab rebuilds the six column headers. Index 0 uses the X set, 1 the Y set and
        /// any other index the Z set, each followed by the units of _type. For a Nikon map on tab
        /// 1, L1Header becomes "LYX(µ)" and R1Header "RYX(arcsec)". All six headers are raised
        /// after the units are appended.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                switch (_selectedIndex)
                {
                    case (int)ESelectedIndexEnum.E_X:
                        L1Header = "LXX";
                        L2Header = "LXY";
                        L3Header = "LXZ";
                        R1Header = "RXX";
                        R2Header = "RXY";
                        R3Header = "RXZ";
                        break;
                    case (int)ESelectedIndexEnum.E_Y:
                        L1Header = "LYX";
                        L2Header = "LYY";
                        L3Header = "LYZ";
                        R1Header = "RYX";
                        R2Header = "RYY";
                        R3Header = "RYZ";
                        break;
                    default:
                        L1Header = "LZX";
                        L2Header = "LZY";
                        L3Header = "LZZ";
                        R1Header = "RZX";
                        R2Header = "RZY";
                        R3Header = "RZZ";
                        break;
                }

                L1Header += LUnits;
                L2Header += LUnits;
                L3Header += LUnits;
                R1Header += RUnits;
                R2Header += RUnits;
                R3Header += RUnits;

                OnPropertyChanged("L1Header");
                OnPropertyChanged("L2Header");
                OnPropertyChanged("L3Header");
                OnPropertyChanged("R1Header");
                OnPropertyChanged("R2Header");
                OnPropertyChanged("R3Header");
            }
        }

        /// <summary>
        /// The grid cell the context menu acts on. Its column's DisplayIndex picks the field: 0 is
        /// the Axis column, and 1 onward are the value columns in grid order.
        /// </summary>
        public DataGridCellInfo CellInfo { get; set; }
        public Visibility ShowButtons { get; set; }
        /// <summary>
        /// Called by OnBackCommand without a null check, so it must be set before Back is used.
        /// </summary>
        public Action CloseAction { get; set; }
        /// <summary>
        /// Unit suffix for the L headers. Controller types not listed give an empty string, so
        /// their headers carry no unit.
        /// </summary>
        public string    LUnits
        {
            get
            {
                var result = "";

                switch (_type)
                {
                   case ControllerType.Solberia:
                   case ControllerType.eCtZeissCalypso:
                   case ControllerType.eCtLkEncoder:
                   case ControllerType.EHexagonBSDEA:
                   case ControllerType.Mitutoyo:
                   case ControllerType.eCtGapsGages:
                   case ControllerType.EZeissCAA:
                   case ControllerType.eCtMitutoyoQuickScope:
                   case ControllerType.Nikon:
                        result = "(µ)";
                        break;
                }
                return result;
            }
        }
        /// <summary>
        /// Unit suffix for the R headers. The Zeiss types and Nikon use arcseconds, and the other
        /// listed types use the micron form. Types not listed give an empty string.
        /// </summary>
        public string    RUnits
        {
            get
            {
                var result = "";

                switch (_type)
                {
                    case ControllerType.Solberia:
                    case ControllerType.eCtLkEncoder:
                    case ControllerType.EHexagonBSDEA:
                    case ControllerType.Mitutoyo:
                    case ControllerType.eCtGapsGages:
                    case ControllerType.eCtMitutoyoQuickScope:
                        result = @"(µ\m)";
                        break;
                    case ControllerType.eCtZeissCalypso:
                    case ControllerType.EZeissCAA:
                    case ControllerType.Nikon:
                        result = @"(arcsec)";
                        break;
                }
                return result;
            }
        }

        public string L1Header { get; set; }
        public string L2Header { get; set; }
        public string L3Header { get; set; }
        public string R1Header { get; set; }
        public string R2Header { get; set; }
        public string R3Header { get; set; }
        /// <summary>
        /// Set while loading and recomputed in UpdateAxisData. FillAxisData raises HasLXX2; LoadMap
        /// and UpdateAxisData assign HasArm and HasDual without raising a change.
        /// </summary>
        public bool HasLXX2 { get; set; }
        public bool HasArm { get; set; }
        public bool HasDual { get; set; }

        /// <summary>
        /// ConvertDialog is given this view model. OnConvertCommand, ReloadMap and Convert read
        /// these values after the dialog closes, and Convert clears NewName when saving fails.
        /// </summary>
        public string NewName { get; set; }
        public ControllerType NewType { get; set; }
        public ControllerModel NewModel { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each command getter builds a new XmRelayCommand on every read, bound to one of the
        /// handlers in this class. OpenCommand is bound to the paste-replace handler.
        /// </summary>
        public ICommand MenuCopyCommand
        {
            get { return new XmRelayCommand(OnMenuCopyCommand); }
        }

        public ICommand MenuPasteAddCommand
        {
            get { return new XmRelayCommand(OnMenuPasteAddCommand); }
        }

        public ICommand MenuPasteReplaceCommand
        {
            get { return new XmRelayCommand(OnMenuPasteReplaceCommand); }
        }

        public ICommand MenuPasteReverseAddCommand
        {
            get { return new XmRelayCommand(OnMenuPasteReverseAddCommand); }
        }

        public ICommand MenuPasteReverseReplaceCommand
        {
            get { return new XmRelayCommand(OnMenuPasteReverseReplaceCommand); }
        }

        public ICommand MenuReverseSignCommand
        {
            get { return new XmRelayCommand(OnMenuReverseSignCommand); }
        }

        public ICommand MenuZeroColumnCommand
        {
            get { return new XmRelayCommand(OnMenuZeroColumnCommand); }
        }

        public ICommand OpenCommand
        {
            get { return new XmRelayCommand(OnMenuPasteReplaceCommand); }
        }

        public ICommand ApplyCommand
        {
            get { return new XmRelayCommand(OnApplyCommand); }
        }

        public ICommand MenuUndoCommand
        {
            get { return new XmRelayCommand(OnUndoCommand); }
        }
        
        public ICommand MenuRedoCommand
        {
            get { return new XmRelayCommand(OnRedoCommand); }
        }
        
        public ICommand BackCommand
        {
            get { return new XmRelayCommand(OnBackCommand); }
        }

        public ICommand SaveAsCommand
        {
            get { return new XmRelayCommand(OnSaveAsCommand); }
        }

        public ICommand ConvertCommand
        {
            get { return new XmRelayCommand(OnConvertCommand); }
        }

        /// <summary>
        /// The save dialog gets the current file's extension. When it returns true, both the
        /// EditorMapFile and the native map take the new path before Save applies the grids and
        /// writes.
        /// </summary>
        private void OnSaveAsCommand(object obj)
        {
            string fileExt = Path.GetExtension(_mapData.mapFilePath);
            string newFilePath = string.Empty;
            // SaveFile fills newFilePath by ref. On a false return the paths are left as they were
            // and nothing is saved.
            if (Utils.Utils.SaveFile(fileExt, ref newFilePath))
            {
                _mapData.mapFilePath = newFilePath;
                _nativeMap.FullPath = newFilePath;
                Save();
            }
        }

        /// <summary>
        /// A non-empty NewName after the dialog means a conversion target. The map's path becomes
        /// NewName, _type becomes NewType, and ReloadMap reads the map again from that path.
        /// Convert clears NewName when its save fails, so no reload follows in that case.
        /// </summary>
        private void OnConvertCommand(object obj)
        {
            var dlg = new ConvertDialog(this);
            dlg.ShowDialog();
            if (!string.IsNullOrEmpty(NewName))
            {
                _nativeMap.FullPath = NewName;
                _type = NewType;
                ReloadMap();
            }
            
        }

        /// <summary>
        /// Lets other code refresh the CanUndo and CanRedo bindings; the SelectedIndex setter does
        /// not raise them.
        /// </summary>
        public void CanDoOperations()
        {
            OnPropertyChanged("CanUndo");
            OnPropertyChanged("CanRedo");
        }

        /// <summary>
        /// result starts at No, so with no pending changes, or under a demo license, the editor
        /// closes without a prompt. Yes applies and closes, or shows the invalid-value message and
        /// stays open when invalidFlag is set. No clears the flags and closes. Cancel stays open.
        /// </summary>
        private void OnBackCommand(object obj)
        {            
            var result = MessageBoxResult.No;
            if ( (_wasChanged || _wasPropertyGridChanged) && !_nativeMap.IsDemoLicense() )
            {
                // The prompt appears only when something is unapplied and the license is not a
                // demo one.
                result = Utils.Utils.ShowQuestion((String)(Application.Current.Resources["ChangesNotApplied"]));
                if (result == MessageBoxResult.Yes)
                {
                    if (!invalidFlag)
                    {
                        Apply();
                    }
                    else
                    {
                        switch (tenThousandMsgFlag)
                        {
                            case true:
                                var messageBox10K = new CustomMessageBoxWindow((String)(Application.Current.Resources["TenThousandValue"]), (String)(Application.Current.Resources["InvalidValueStr"]), MessageBoxButton.OK, MessageBoxImage.Hand);
                                messageBox10K.ShowDialog();
                                break;
                            case false:
                                var messageBox = new CustomMessageBoxWindow((String)(Application.Current.Resources["InvalidValue"]), (String)(Application.Current.Resources["InvalidValueStr"]), MessageBoxButton.OK, MessageBoxImage.Hand);
                                messageBox.ShowDialog();
                                break;
                        }
                        
                        return;
                    }
                }
                else if (result == MessageBoxResult.No)
                {
                    // The grid edits are not copied into _mapData. Only the three flags are
                    // cleared, and then the editor closes.
                    _wasSaved = false;
                    _wasChanged = false;
                    _wasPropertyGridChanged = false;
                }
            }
            // A cancelled prompt keeps the editor open.
            if (result == MessageBoxResult.Cancel)
            {            
                        return;
            }
            // Set before CloseAction, so the flag is already true while closing runs.
            _fromBackCommand = true;
            CloseAction();
        }

        /// <summary>
        /// Apply always runs first, so _mapData holds the grid values. Under a demo license the
        /// data stays applied in memory, but nothing is written. A failed save is reported.
        /// </summary>
        private void Save()
        {
            Apply();
            if (!_nativeMap.IsDemoLicense())
            {
                if (!_nativeMap.SaveMap(_mapData, _type, ref _changedParametersList))
                {
                    Utils.Utils.ShowError((String)(Application.Current.Resources["SaveFailed"]), true, MessageBoxImage.Hand);
                }
            }
            else
            {
                Utils.Utils.ShowInfo((String)(Application.Current.Resources["DemoLicenseSavemap"]));
            }
        }

        /// <summary>
        /// The changed parameter names are collected before the grid values are copied into
        /// _mapData, and Config.Update runs after that copy; a map type with no configuration
        /// (see InitConfig) has only its grid values applied. _wasSaved is set here although
        /// nothing is written to disk.
        /// </summary>
        public void Apply()
        {
            _undoRedoManager.GetChangedParameters(ref _changedParametersList);
            UpdateAxisData();
            Config?.Update(_mapData);
            _wasChanged = false;
            _wasPropertyGridChanged = false;
            _wasSaved = true;
            _wasSavedAtLeastOnce = true;
        }

        /// <summary>
        /// Records the current tab's data as a new undo step. The column operations call it after
        /// their edit, so the step holds the edited state.
        /// </summary>
        public void AddStep()
        {
            _undoRedoManager.AddStep(this, _selectedIndex);
            OnPropertyChanged("CanUndo");
            OnPropertyChanged("CanRedo");
        }

        /// <summary>
        /// Sends one bezier line to the chart through the GraphDataChanged message. It is built
        /// from the current tab's axis positions and the selected column's values. The bool
        /// returned by GetGraphData is not used here.
        /// </summary>
        private void UpdateGraph()
        {
            var par = new Parameter();
            var value = GetGraphData();

            var newData = new ObservableCollection<ChartRequestInfo>()
                { new ChartRequestInfo(GetHAxisLabels(), value.Key, ChartLineType.BezierKnotsType) };

            par.NewValue = newData;
            Mediator.Instance.NotifyColleagues(ViewModelMessages.GraphDataChanged, par);
        }

        /// <summary>
        /// The four paste handlers share one pattern. ShowOperationDialog validates the clipboard,
        /// asks for confirmation and edits the column; only when it returns true is an undo step
        /// added and the chart redrawn.
        /// </summary>
        private void OnMenuPasteAddCommand(object obj)
        {
            XmLogger.Logger.Info("OnMenuPasteAddCommand");
            if (ShowOperationDialog(RightMenuOperation.Add))
            {
                AddStep();
                UpdateGraph();
            }
        }

        public void OnMenuPasteReplaceCommand(object obj)
        {
            XmLogger.Logger.Info("OnMenuPasteReplaceCommand");
            if (ShowOperationDialog(RightMenuOperation.Replace))
{
                AddStep();
                UpdateGraph();
            }
        }

        private void OnMenuPasteReverseAddCommand(object obj)
        {
            XmLogger.Logger.Info("OnMenuPasteReverseAddCommand");
            if (ShowOperationDialog(RightMenuOperation.AddReverse))
            {
                AddStep();
                UpdateGraph();
            }
        }

        private void OnMenuPasteReverseReplaceCommand(object obj)
        {
            XmLogger.Logger.Info("OnMenuPasteReverseReplaceCommand");
            if (ShowOperationDialog(RightMenuOperation.ReplaceReverse))
            {
                AddStep();
                UpdateGraph();
            }
        }

        /// <summary>
        /// No dialog and no clipboard are involved. The column's current values are negated and
        /// written back, e.g. 0.25 and -1 become -0.25 and 1.
        /// </summary>
        private void OnMenuReverseSignCommand(object obj)
        {
            XmLogger.Logger.Info("OnMenuReverseSignCommand");
            // With the Axis column (0) selected, the Handle methods match no case, so the grid
            // values stay as they were.
            double[] curValues = GetColumnData(CellInfo.Column.DisplayIndex).ToArray();
            DoOperation(curValues, null, RightMenuOperation.ReverseSign);
            AddStep();
            UpdateGraph();
        }

        /// <summary>
        /// Every row of the selected column becomes 0. The undo step added right after holds the
        /// zeroed state, and the baseline or earlier step holds the old one.
        /// </summary>
        private void OnMenuZeroColumnCommand(object obj)
        {
            XmLogger.Logger.Info("OnMenuZeroColumnCommand");
            double[] curValues = GetColumnData(CellInfo.Column.DisplayIndex).ToArray();
            DoOperation(curValues, null, RightMenuOperation.Zero);
            AddStep();
            UpdateGraph();
        }

        /// <summary>
        /// Writes the selected column as one value per line, each followed by a space and CRLF;
        /// e.g. 0.5 and -2 give "0.5 \r\n-2 \r\n". ShowOperationDialog splits on the same
        /// characters, so a copied column pastes back row for row. Values use the default double
        /// format of the current culture.
        /// </summary>
        private void OnMenuCopyCommand(object obj)
        {
            XmLogger.Logger.Info("OnMenuCopyCommand");
            var column = CellInfo.Column.DisplayIndex;
            var values = GetColumnData(column);
            var buf = string.Empty;
            if (values != null)
            {
                
                foreach (var item in values)
                {
                    buf += item + " " + "\r\n";
                }
            }
            Clipboard.SetText(buf);
            CanExecuteMenuCommand = true;
            OnPropertyChanged("CanExecuteMenuCommand");
        }

        /// <summary>
        /// A deferred Select. The selector, and any parse error inside it, runs only when
        /// GetColumnData calls ToList.
        /// </summary>
        private IEnumerable<double> Get<T>(Func<T, double> selector, ObservableCollection<T> source) 
            where T : class
        {
            return source.Select(selector);
        }

        /// <summary>
        /// Builds a selector for the column, then applies it to the current tab's collection. On
        /// the X, Y, Z and dual tabs, columns 1 to 6 parse the L and R fields. On the arm tab, 1 to
        /// 3 parse RN, RP and Y. Column 0, or any unlisted column, returns the Axis positions.
        /// Column 7 on the X tab reads LXX2. A tab index outside 0 to 4 returns null.
        /// </summary>
        public List<double> GetColumnData(int column)
        {
            List<double> columnData = null;
            IEnumerable<double> col = null;

            Func<MapAxisData, double> condition = null;
            Func<ArmParameters, double> conditionArm = null;
            if (SelectedIndex < 3)
            {
                switch (column)
                {
                    case 1:
                        condition = (i) => double.Parse(i.LNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    case 2:
                        condition = (i) => double.Parse(i.LNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    case 3:
                        condition = (i) => double.Parse(i.LNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    case 4:
                        condition = (i) => double.Parse(i.RNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    case 5:
                        condition = (i) => double.Parse(i.RNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    case 6:
                        condition = (i) => double.Parse(i.RNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    default:
                        condition = (i) => i.Axis;
                        break;
                }
            }else if (SelectedIndex == 3)
            {
                switch (column)
                {
                    case 1:
                        conditionArm = (i) => double.Parse(i.RN, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    case 2:
                        conditionArm = (i) => double.Parse(i.RP, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    case 3:
                        conditionArm = (i) => double.Parse(i.Y, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    default:
                        conditionArm = (i) => i.Axis;
                        break;
                }
            }
            else
            {
                switch (column)
                {
                    case 1:
                        condition = (i) => double.Parse(i.LNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    case 2:
                        condition = (i) => double.Parse(i.LNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    case 3:
                        condition = (i) => double.Parse(i.LNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    case 4:
                        condition = (i) => double.Parse(i.RNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    case 5:
                        condition = (i) => double.Parse(i.RNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    case 6:
                        condition = (i) => double.Parse(i.RNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    default:
                        condition = (i) => i.Axis;
                        break;
                }
            }

            switch (SelectedIndex)
            {
                case 0:
                    if (column == 7)
                    {                        
                        Func<MapAxisXData, double> xDataGetValFunc = (i) => double.Parse(i.LXX2, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        col = Get(xDataGetValFunc, XData);
                    }else
                    {
                        col = Get(condition, XData);
                    }
                    break;
                case 1:
                    col = Get(condition, YData);
                    break;
                case 2:
                    col = Get(condition, ZData);
                    break;
                case 3:
                    col = Get(conditionArm, AData);
                    break;
                case 4:
                    col = Get(condition, DData);
                    break;
            }
            if (col != null) columnData = col.ToList();
            return columnData;
        }

        
        /// <summary>
        /// Needs text on the clipboard; otherwise it returns false with no message. The pasted
        /// tokens must match the current tab's row count, taken from the Axis column, and must all
        /// parse as numbers. Either failure shows an error and returns false, e.g. three rows
        /// against clipboard text "1 2". The column changes only when EditDialog returns true.
        /// </summary>
        private bool ShowOperationDialog(RightMenuOperation op)
        {
            var dataObject = System.Windows.Clipboard.GetDataObject();
            var result = false;
            if (dataObject != null && dataObject.GetDataPresent(System.Windows.DataFormats.Text))
            {
                // curValues is the selected column and axes the Axis column. The axes count is the
                // row count the paste must match.
                double[] curValues = GetColumnData(CellInfo.Column.DisplayIndex).ToArray();
                double[] axes = GetColumnData(0).ToArray();                
                string newText = (string)dataObject.GetData(System.Windows.DataFormats.Text);
                string[] newValues = newText?.Split(new char[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                
                if (!(axes.Length == newValues.Length))
                {
                    Utils.Utils.ShowError((String)(Application.Current.Resources["CopyAmountMismatch"]), false, MessageBoxImage.Hand);                    
                    return false;
                }

                if (!CheckIfCopiedValuesAreNumeric(newValues))
                {                    
                    Utils.Utils.ShowError((String)(Application.Current.Resources["NonNumericValues"]), false, MessageBoxImage.Hand);
                    return false;
                }
                var dlg = new EditDialog(CellInfo.Column.Header.ToString(), newValues, curValues, axes, op);
                if (dlg.ShowDialog() == true)
                {
                    DoOperation(curValues, newValues, op);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same number styles and culture as the later Parse calls, so a token that passes
        /// here also parses in CalculateResult. A token with an exponent, such as 1e-3, is rejected
        /// because AllowExponent is not among the styles.
        /// </summary>
        private bool CheckIfCopiedValuesAreNumeric(string[] newValues)
        {
            for (int i = 0; i < newValues.Length; i++)
            {
                bool result = double.TryParse(newValues[i], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out _);
                if (!result)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns new ArmParameters items with the same Axis, each value reparsed and rewritten
        /// with ten decimals, e.g. "0.5" becomes "0.5000000000" under a culture with a point
        /// separator. HandleArmData edits this copy, so the current items are not modified. A field
        /// that does not parse throws.
        /// </summary>
        public static ObservableCollection<ArmParameters> copyArmParametersCollection(ObservableCollection<ArmParameters> collection_)
        {
            var tmp_result = new ObservableCollection<ArmParameters>();
            for (var i = 0; i < collection_.Count(); i++)
            {
                var tmp_axis = collection_[i].Axis;
                var tmp_RN = double.Parse(collection_[i].RN, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                var tmp_RP = double.Parse(collection_[i].RP, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                var tmp_Y  = double.Parse(collection_[i].Y, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);

                var tmp_val = new ArmParameters();

                tmp_val.Axis= tmp_axis;
                tmp_val.RN = tmp_RN.ToString("f10");
                tmp_val.RP = tmp_RP.ToString("f10");
                tmp_val.Y = tmp_Y.ToString("f10");

                tmp_result.Add(tmp_val);
            }
            return tmp_result;
        }

        /// <summary>
        /// Same as copyArmParametersCollection for the six L and R fields of Y, Z and dual rows.
        /// </summary>
        public static ObservableCollection<MapAxisData> copyAxisYZDDataCollection(ObservableCollection<MapAxisData> collection_)
        {
            var tmp_result = new ObservableCollection<MapAxisData>();
            for (var i = 0; i < collection_.Count(); i++)
            {
                var tmp_axis = collection_[i].Axis;
                var tmp_LNX = double.Parse(collection_[i].LNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                var tmp_LNY = double.Parse(collection_[i].LNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                var tmp_LNZ = double.Parse(collection_[i].LNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                var tmp_RNX = double.Parse(collection_[i].RNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                var tmp_RNY = double.Parse(collection_[i].RNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                var tmp_RNZ = double.Parse(collection_[i].RNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);

                var tmp_val = new MapAxisData();

                tmp_val.Axis = tmp_axis;
                tmp_val.LNX = tmp_LNX.ToString("f10");
                tmp_val.LNY = tmp_LNY.ToString("f10");
                tmp_val.LNZ = tmp_LNZ.ToString("f10");
                tmp_val.RNX = tmp_RNX.ToString("f10");
                tmp_val.RNY = tmp_RNY.ToString("f10");
                tmp_val.RNZ = tmp_RNZ.ToString("f10");

                tmp_result.Add(tmp_val);
            }
            return tmp_result;
        }

        /// <summary>
        /// Same as copyAxisYZDDataCollection, plus LXX2. LXX2 is copied only when it is set, so a
        /// row without it stays without it.
        /// </summary>
        public static ObservableCollection<MapAxisXData> copyAxisXDataCollection(ObservableCollection<MapAxisXData> collection_)
        {
            var tmp_result = new ObservableCollection<MapAxisXData>();
            for (var i = 0; i < collection_.Count(); i++)
            {
                var tmp_axis = collection_[i].Axis;
                var tmp_LNX = double.Parse(collection_[i].LNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                var tmp_LNY = double.Parse(collection_[i].LNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                var tmp_LNZ = double.Parse(collection_[i].LNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                var tmp_RNX = double.Parse(collection_[i].RNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                var tmp_RNY = double.Parse(collection_[i].RNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                var tmp_RNZ = double.Parse(collection_[i].RNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);

                double tmp_LXX2 = 0;
                if (collection_[i].LXX2 != null)
                {
                    tmp_LXX2 = double.Parse(collection_[i].LXX2, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                }

                var tmp_val = new MapAxisXData();

                tmp_val.Axis = tmp_axis;
                tmp_val.LNX = tmp_LNX.ToString("f10");
                tmp_val.LNY = tmp_LNY.ToString("f10");
                tmp_val.LNZ = tmp_LNZ.ToString("f10");
                tmp_val.RNX = tmp_RNX.ToString("f10");
                tmp_val.RNY = tmp_RNY.ToString("f10");
                tmp_val.RNZ = tmp_RNZ.ToString("f10");

                if (collection_[i].LXX2 != null)
                {
                    tmp_val.LXX2 = tmp_LXX2.ToString("f10");
                }

                tmp_result.Add(tmp_val);
            }
            return tmp_result;
        }

        /// <summary>
        /// Writes result_ into the selected column of a copy of AData, from the top row down, then
        /// replaces AData. Rows past result_'s length keep their values, and a column outside 1 to
        /// 3 leaves the copy unchanged. The new collection has no CollectionChanged handler
        /// attached, so _wasChanged is set here by hand.
        /// </summary>
        private void HandleArmData(double[] result_)
        {
            var tmp_arm_data = copyArmParametersCollection(AData);

            for (int i = 0; i < result_.Length; i++)
            {
                switch (CellInfo.Column.DisplayIndex)
                {
                    case 1:
                        tmp_arm_data[i].RN = result_[i].ToString("f10");
                        break;
                    case 2:
                        tmp_arm_data[i].RP = result_[i].ToString("f10");
                        break;
                    case 3:
                        tmp_arm_data[i].Y = result_[i].ToString("f10");
                        break;
                }
            }
            AData = tmp_arm_data;
            _wasChanged = true;
        }

        /// <summary>
        /// Same as HandleArmData for the X tab, with columns 1 to 7, where column 7 is LXX2.
        /// </summary>
        private void HandleXData(double[] result_)
        {
            var tmp_xdata = copyAxisXDataCollection(XData);
            for (int i = 0; i < result_.Length; i++)
            {
                switch (CellInfo.Column.DisplayIndex)
                {
                    case 1:
                        tmp_xdata[i].LNX = result_[i].ToString("f10");
                        break;
                    case 2:
                        tmp_xdata[i].LNY = result_[i].ToString("f10");
                        break;
                    case 3:
                        tmp_xdata[i].LNZ = result_[i].ToString("f10");
                        break;
                    case 4:
                        tmp_xdata[i].RNX = result_[i].ToString("f10");
                        break;
                    case 5:
                        tmp_xdata[i].RNY = result_[i].ToString("f10");
                        break;
                    case 6:
                        tmp_xdata[i].RNZ = result_[i].ToString("f10");
                        break;
                    case 7:
                        tmp_xdata[i].LXX2 = result_[i].ToString("f10");
                        break;
                }
            }
            XData = tmp_xdata;
            _wasChanged = true;
        }

        /// <summary>
        /// The nested choice copies ZData for E_Z, YData for E_Y and DData for any other value. The
        /// edited copy is stored back into the same collection it came from.
        /// </summary>
        private void HandleYZDData(double[] result_, ESelectedIndexEnum selectedIndexEnum_)
        {
            ObservableCollection<MapAxisData> tmp_data = ((selectedIndexEnum_ != ESelectedIndexEnum.E_Z) ?
                ((selectedIndexEnum_ != ESelectedIndexEnum.E_Y) ?
                    copyAxisYZDDataCollection(DData)
                    : copyAxisYZDDataCollection(YData))
                : copyAxisYZDDataCollection(ZData));

            for (int i = 0; i < result_.Length; i++)
            {
                switch (CellInfo.Column.DisplayIndex)
                {
                    case 1:
                        tmp_data[i].LNX = result_[i].ToString("f10");
                        break;
                    case 2:
                        tmp_data[i].LNY = result_[i].ToString("f10");
                        break;
                    case 3:
                        tmp_data[i].LNZ = result_[i].ToString("f10");
                        break;
                    case 4:
                        tmp_data[i].RNX = result_[i].ToString("f10");
                        break;
                    case 5:
                        tmp_data[i].RNY = result_[i].ToString("f10");
                        break;
                    case 6:
                        tmp_data[i].RNZ = result_[i].ToString("f10");
                        break;
                }
            }

            if (selectedIndexEnum_ == ESelectedIndexEnum.E_Y)
                YData = tmp_data;
            else if (selectedIndexEnum_ == ESelectedIndexEnum.E_Z)
                ZData = tmp_data;
            else
                DData = tmp_data;

            _wasChanged = true;
        }

        /// <summary>
        /// Fills result_ row by row from the current and pasted values. Add and AddReverse add the
        /// pasted number, e.g. 0.5 plus "-0.2" gives 0.3. Replace and ReplaceReverse take the
        /// pasted number. ReverseSign negates and Zero writes 0. Only the first four read
        /// newValues_, so it may be null for the other two.
        /// </summary>
        private void CalculateResult(double[] curValues_, string[] newValues_, double[] result_, RightMenuOperation op_)
        {
            for (int i = 0; i < result_.Length; i++)
            {
                switch (op_)
                {
                    case RightMenuOperation.Add:
                    case RightMenuOperation.AddReverse:
                        result_[i] = curValues_[i] + double.Parse(newValues_[i], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    case RightMenuOperation.Replace:
                    case RightMenuOperation.ReplaceReverse:
                        result_[i] = double.Parse(newValues_[i], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                        break;
                    case RightMenuOperation.ReverseSign:
                        result_[i] = (-curValues_[i]);
                        break;
                    case RightMenuOperation.Zero:
                        result_[i] = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// rowCount is the shorter of the two inputs when values are pasted, and the current column
        /// length otherwise. For example, 4 rows with 4 pasted values give 4 results. The results
        /// then go to the handler for the current tab.
        /// </summary>
        private void DoOperation(double[] curValues, string[] newValues, RightMenuOperation op)
        {
            int rowCount = (newValues == null ? curValues.Length : Math.Min(newValues.Length, curValues.Length));

            double[] result_ = new double[rowCount];

            ESelectedIndexEnum selectedIndexEnum = (ESelectedIndexEnum)SelectedIndex;
            
            CalculateResult(curValues, newValues, result_, op);
            switch (selectedIndexEnum)
                {
                    case ESelectedIndexEnum.E_X:
                    HandleXData(result_);
                    break;
                    // Y, Z and dual all go through HandleYZDData; the enum value passed tells it
                    // which collection to copy and replace.
                    case ESelectedIndexEnum.E_Y:
                    case ESelectedIndexEnum.E_Z:
                    HandleYZDData(result_, selectedIndexEnum);
                    break;
                    case ESelectedIndexEnum.E_ARM:
                        HandleArmData(result_);
                        break;
                    case ESelectedIndexEnum.E_DUAL:
                    HandleYZDData(result_, selectedIndexEnum);
                    break;
                }                
        }
        
        #endregion

        /// <summary>
        /// The order of steps matters. InitConfig runs before LoadMap because LoadMap calls
        /// Config.Init. The change flags are cleared after loading because filling the collections
        /// raised CollectionChanged. InitSteps comes last, so each tab's undo baseline holds the
        /// loaded data.
        /// </summary>
        public XmViewModelEditor(ControllerType type, Map map, EditorMapFile mapData, ControllerModel model, Scenario scen)
        {
            XmLogger.Logger.Debug("Map Editor opened");

            // The buttons are shown only in the Update scenario.
            ShowButtons = scen == Scenario.Update ? Visibility.Visible : Visibility.Collapsed;
            OnPropertyChanged("ShowButtons");

            invalidFlag = false;
            tenThousandMsgFlag = false;
            _fromBackCommand = false;
            // Registers with the Mediator so OnSendData can append X rows and OnMapPropertyChanged
            // can track property grid edits.
            _sendData = OnSendData;
            Mediator.Instance.Register(_sendData, ViewModelMessages.SendData);

            _propertyChanged = OnMapPropertyChanged;
            Mediator.Instance.Register(_propertyChanged, ViewModelMessages.PropertyGridChanged);
            _nativeMap = map;
            _mapData = mapData;

            // Only _type is remapped; InitConfig and LoadMap below still receive the original
            // type.
            _type = type == ControllerType.eMitutoyoQS44Y ? ControllerType.EHexagonBSDEA : type;

            // Each collection's CollectionChanged marks the grid as changed. The handlers are
            // attached only to these first collections, not to the copies the setters receive
            // later.
            XData = new ObservableCollection<MapAxisXData>();
            XData.CollectionChanged += Data_CollectionChanged;

            YData = new ObservableCollection<MapAxisData>();
            YData.CollectionChanged += Data_CollectionChanged;

            ZData = new ObservableCollection<MapAxisData>();
            ZData.CollectionChanged += Data_CollectionChanged;

            AData = new ObservableCollection<ArmParameters>();
            AData.CollectionChanged += Data_CollectionChanged;

            DData = new ObservableCollection<MapAxisData>();
            DData.CollectionChanged += Data_CollectionChanged;

            // The headers start with the X set, matching tab 0, with units taken from the remapped
            // _type.
            L1Header = "LXX" + LUnits;
            OnPropertyChanged("L1Header");
            L2Header = "LXY" + LUnits;
            OnPropertyChanged("L2Header");
            L3Header = "LXZ" + LUnits;
            OnPropertyChanged("L3Header");
            R1Header = "RXX" + RUnits;
            OnPropertyChanged("R1Header");
            R2Header = "RXY" + RUnits;
            OnPropertyChanged("R2Header");
            R3Header = "RXZ" + RUnits;
            OnPropertyChanged("R3Header");
            
            InitConfig(type, map, model);
            LoadMap(type, map);
            
            _wasChanged = false;
            _wasPropertyGridChanged = false;
            
            InitSteps();
        }

        /// <summary>
        /// Records a first undo step for each of the five tabs, so every tab has a state that Undo
        /// can return to.
        /// </summary>
        private void InitSteps()
        {
            for (int i = 0; i < NUMBER_OF_AXES; i++)
            {
                _undoRedoManager.AddStep(this, i);
            }
            OnPropertyChanged("CanUndo");
            OnPropertyChanged("CanRedo");
        }

        /// <summary>
        /// Any add, remove or clear on an original collection counts as an edit.
        /// </summary>
        private void Data_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _wasChanged = true;
        }

        /// <summary>
        /// An exception in any fill step, or in Config.Init, is logged and skips the later steps,
        /// which can leave the grids partly filled. If no map can be read, HasLXX2 is cleared and a
        /// fatal error is logged.
        /// </summary>
        private void LoadMap(ControllerType type, Map map)
        {
            // The caller may pass mapData already read; only a null one is read from the file
            // here.
            if (_mapData == null)
            {                             
                _mapData = map.ReadMapfile(type);                
            }
            if (_mapData != null)
            {
                try
                {
                    FillAxisData();
                    // The arm tab exists whenever the map has at least one RN banding value.
                    HasArm = _mapData.bandingRN.Count > 0;

                    if (HasArm)
                    {
                        FillArmData();
                    }

                    // The dual tab depends only on the map type: a DeaDual map always gets one.
                    HasDual =  _mapData.m_deaMapType == EDeaMapFileType.DeaDual;
                    
                    if (HasDual)
                    {
                        FillDualData();
                    }
                    
                    // Runs last in the try block, after the grids are filled, with the map's full
                    // path.
                    Config.Init(_mapData, map.FullPath);
                }
                catch (Exception exception)
                {
                    XmLogger.Logger.Error(exception.Message + "\n" + exception.StackTrace);
                }
            }
            else
            {
                HasLXX2 = false;
                XmLogger.Logger.Fatal("Editor: Cannot read map file");
            }
        }

        /// <summary>
        /// Picks the configuration class from the controller type and, for EHexagonBSDEA, from the
        /// model. Types and models not listed leave Config as it was: null in the constructor, or
        /// the previous configuration in ReloadMap.
        /// </summary>
        private void InitConfig(ControllerType type, Map map, ControllerModel model)
        {
            switch (type)
            {
                case ControllerType.EHexagonBSDEA:
                    if (model == ControllerModel.DEA_B3C_FB2 || model == ControllerModel.DEA_DC_FDC_RC1)
                    {
                        Config = new DeaMapConfiguration();
                    }
                    break;
                case ControllerType.eCtHexagon:
                case ControllerType.eCtRenishawTuboscale:
                    Config = new BSMapConfiguration();
                    break;
                case ControllerType.Solberia:
                    Config = new SolberiaMapConfiguration();
                    break;
                case ControllerType.Mitutoyo:
                case ControllerType.eCtMitutoyoQuickVision:
                    Config = new MitutoyoMapConfiguration();
                    break;
                case ControllerType.Nikon:
                    Config = new LKMapConfiguration();
                    break;
                case ControllerType.eCtMitutoyoQuickScope:
                    Config = new BaseMapConfiguration();
                    break;
                case ControllerType.eCtLkEncoder:
                    Config = new BaseMapConfiguration();
                    break;
                case ControllerType.EZeissCAA:
                    Config = new ZeissMapConfiguration(type);
                    break;
                case ControllerType.eCtGapsGages:
                    Config = new ZeissMapConfiguration(type);
                    break;
                case ControllerType.Renishaw:
                    Config = new RenishawMapConfiguration(type);
                    break;
            }
        }

        /// <summary>
        /// Builds DData from operations 18 to 23. The row count is the largest of operation 18's
        /// count and the counts of operations 0, 6 and 12; e.g. 4, 10, 8 and 6 give 10 rows.
        /// Positions come from operation 18 and are left unassigned past its end, where
        /// GET_DATA_VALUE reads 0. Rows whose six values are all below TOLERANCE are dropped,
        /// except row 0.
        /// </summary>
        private void FillDualData()
        {
            const int dualLnx = 18, dualLny = 19, dualLnz = 20, dualRnx = 21, dualRny = 22, dualRnz = 23;

            var maxData = Math.Max(_mapData.axisOperation[dualLnx].dataItem.Count,
                          Math.Max(_mapData.axisOperation[0].dataItem.Count,
                                   Math.Max(_mapData.axisOperation[6].dataItem.Count,
                                            _mapData.axisOperation[12].dataItem.Count)));
            // Cleared on each fill, so index i of _dualRows always matches row i of DData;
            // ReloadMap relies on this after it clears DData.
            _dualRows.Clear();

            for (int i = 0; i < maxData; i++)
            {
                MapAxisXData item = new MapAxisXData();

                if (i < _mapData.axisOperation[dualLnx].dataItem.Count)
                {
                    item.Axis = _mapData.axisOperation[dualLnx].dataItem[i].position;
                }

                item.LNX = GET_DATA_VALUE(i, dualLnx).ToString("f10");
                item.LNY = GET_DATA_VALUE(i, dualLny).ToString("f10");
                item.LNZ = GET_DATA_VALUE(i, dualLnz).ToString("f10");
                item.RNX = GET_DATA_VALUE(i, dualRnx).ToString("f10");
                item.RNY = GET_DATA_VALUE(i, dualRny).ToString("f10");
                item.RNZ = GET_DATA_VALUE(i, dualRnz).ToString("f10");

                var empty = (Math.Abs(double.Parse(item.LNX))) < TOLERANCE &&
                    (Math.Abs(double.Parse(item.LNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture))) < TOLERANCE &&
                    (Math.Abs(double.Parse(item.LNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture))) < TOLERANCE &&
                    (Math.Abs(double.Parse(item.RNX))) < TOLERANCE &&
                    (Math.Abs(double.Parse(item.RNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture))) < TOLERANCE &&
                    (Math.Abs(double.Parse(item.RNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture))) < TOLERANCE &&
                    (i != 0);

                if (!empty)
                {
                    DData.Add(item);
                    _dualRows.Add(i);
                }
            }
            OnPropertyChanged("DData");
        }

        /// <summary>
        /// Rows with RN, RP and Y all below TOLERANCE are dropped, with no first-row exception
        /// here. Positions come from operation 10. A banding list shorter than the row count
        /// reads 0 past its end.
        /// </summary>
        private void FillArmData()
        {
            var maxData = Math.Max(_mapData.axisOperation[7].dataItem.Count,
                                   Math.Max(_mapData.bandingRP.Count,
                                            Math.Max(_mapData.bandingRN.Count,
                                                     _mapData.bandingY.Count)));
            // Rebuilt together with AData, so _armRows[i] is the banding index of AData row i.
            _armRows.Clear();

            for (int i = 0; i < maxData; i++)
            {
                ArmParameters item = new ArmParameters();

                if (i < _mapData.axisOperation[10].dataItem.Count)
                {
                    item.Axis = _mapData.axisOperation[10].dataItem[i].position;                    
                }

                item.RN = (i < _mapData.bandingRN.Count ? _mapData.bandingRN[i] : 0).ToString("f10");
                item.RP = (i < _mapData.bandingRP.Count ? _mapData.bandingRP[i] : 0).ToString("f10");
                item.Y=   (i < _mapData.bandingY.Count ? _mapData.bandingY[i] : 0).ToString("f10");

                Boolean empty = (Math.Abs(double.Parse(item.RN, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture))) < TOLERANCE &&
                                (Math.Abs(double.Parse(item.RP, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture))) < TOLERANCE &&
                                (Math.Abs(double.Parse(item.Y, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture))) < TOLERANCE;


                if (!empty)
                {
                    AData.Add(item);
                    _armRows.Add(i);
                }
            }
            OnPropertyChanged("AData");
        }

        /// <summary>
        /// Reads deviation[0] of item itemIndex in operation operationIndex. Returns 0 past the end of the
        /// operation. Values below TOLERANCE in magnitude, e.g. 3e-12, become exactly 0.0.
        /// </summary>
        private double GET_DATA_VALUE(int itemIndex, int operationIndex)
        {
            var value = 0.0;
            if (itemIndex < _mapData.axisOperation[operationIndex].dataItem.Count)
            {
                value = _mapData.axisOperation[operationIndex].dataItem[itemIndex].deviation[0];
                if (Math.Abs(value) < TOLERANCE)
                {
                    value = 0.0;
                }
            }
            return value;
        }

        /// <summary>
        /// Writes deviation[0] of one item. An index past the end of the operation is skipped
        /// without error, so grid rows that have no item are not written.
        /// </summary>
        private void UPDATE_DATA_VALUE(int itemIndex, int operationIndex, double value)
        {
            if (itemIndex < _mapData.axisOperation[operationIndex].dataItem.Count)
            {
                _mapData.axisOperation[operationIndex].dataItem[itemIndex].deviation[0] = value;
            }
        }

        /// <summary>
        /// Fills X from operations 0 to 5, Y from 6 to 11 and Z from 12 to 17, one row per item
        /// index. Each grid gets rows only while the index is inside its own first operation; e.g.
        /// counts 5, 3 and 4 give 5, 3 and 4 rows. The other operations of a group read 0 past
        /// their end.
        /// </summary>
        private void FillAxisData()
        {
            // LXX2 comes from operation 18 only when the map is not dual, because dual maps use
            // operations 18 to 23 for DData.
            HasLXX2 = _mapData.axisOperation[18].dataItem.Count > 0 &&
                _mapData.m_deaMapType != EDeaMapFileType.DeaDual;   
            
            OnPropertyChanged("HasLXX2");

            var maxData = Math.Max(_mapData.axisOperation[0].dataItem.Count,
                                   Math.Max(_mapData.axisOperation[6].dataItem.Count,
                                            _mapData.axisOperation[12].dataItem.Count));

            for (int i = 0; i < maxData; i++)
            {
                // Keeps X at exactly operation 0's item count, with row i matching item i.
                // UpdateAxisData relies on this when it writes back by position.
                if (i < _mapData.axisOperation[0].dataItem.Count)
                {
                    MapAxisXData item = new MapAxisXData();
                    item.Axis = _mapData.axisOperation[0].dataItem[i].position;
                    
                    item.LNX = GET_DATA_VALUE(i, 0).ToString("f10");
                    item.LNY = GET_DATA_VALUE(i, 1).ToString("f10");
                    item.LNZ = GET_DATA_VALUE(i, 2).ToString("f10");
                    item.RNX = GET_DATA_VALUE(i, 3).ToString("f10");
                    item.RNY = GET_DATA_VALUE(i, 4).ToString("f10");
                    item.RNZ = GET_DATA_VALUE(i, 5).ToString("f10");
                    
                    if (HasLXX2)
                    {                        
                        item.LXX2 = GET_DATA_VALUE(i, 18).ToString("f10");
                    }
                    
                    XData.Add(item);
                }

                if (i < _mapData.axisOperation[6].dataItem.Count)
                {
                    MapAxisData item = new MapAxisData();
                    item.Axis = _mapData.axisOperation[6].dataItem[i].position;
                    
                    item.LNX = GET_DATA_VALUE(i, 6).ToString("f10");
                    item.LNY = GET_DATA_VALUE(i, 7).ToString("f10");
                    item.LNZ = GET_DATA_VALUE(i, 8).ToString("f10");
                    item.RNX = GET_DATA_VALUE(i, 9).ToString("f10");
                    item.RNY = GET_DATA_VALUE(i, 10).ToString("f10");
                    item.RNZ = GET_DATA_VALUE(i, 11).ToString("f10");
                    
                    YData.Add(item);
                }

                if (i < _mapData.axisOperation[12].dataItem.Count)
                {
                    MapAxisData item = new MapAxisData();
                    item.Axis = _mapData.axisOperation[12].dataItem[i].position;
                    
                    item.LNX = GET_DATA_VALUE(i, 12).ToString("f10");
                    item.LNY = GET_DATA_VALUE(i, 13).ToString("f10");
                    item.LNZ = GET_DATA_VALUE(i, 14).ToString("f10");
                    item.RNX = GET_DATA_VALUE(i, 15).ToString("f10");
                    item.RNY = GET_DATA_VALUE(i, 16).ToString("f10");
                    item.RNZ = GET_DATA_VALUE(i, 17).ToString("f10");

                    
                    ZData.Add(item);
                }
            }
            OnPropertyChanged("XData");
            OnPropertyChanged("YData");
            OnPropertyChanged("ZData");
        }

        /// <summary>
        /// Row i of X, Y and Z is written back to item i of that grid's operations. Arm and dual
        /// rows go through their index lists instead. HasArm and HasDual are recomputed from
        /// _mapData before those two write-backs.
        /// </summary>
        private void UpdateAxisData()
        {
            for (int i = 0; i < XData.Count; i++)
            {
                UPDATE_DATA_VALUE(i, 0, double.Parse(XData[i].LNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
                UPDATE_DATA_VALUE(i, 1, double.Parse(XData[i].LNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
                UPDATE_DATA_VALUE(i, 2, double.Parse(XData[i].LNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
                UPDATE_DATA_VALUE(i, 3, double.Parse(XData[i].RNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
                UPDATE_DATA_VALUE(i, 4, double.Parse(XData[i].RNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
                UPDATE_DATA_VALUE(i, 5, double.Parse(XData[i].RNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));

                if (HasLXX2)
                {
                    UPDATE_DATA_VALUE(i, 18, double.Parse(XData[i].LXX2, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
                }
            }
            for (int i = 0; i < YData.Count; i++)
            {
                UPDATE_DATA_VALUE(i, 6, double.Parse(YData[i].LNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
                UPDATE_DATA_VALUE(i, 7, double.Parse(YData[i].LNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
                UPDATE_DATA_VALUE(i, 8, double.Parse(YData[i].LNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
                UPDATE_DATA_VALUE(i, 9, double.Parse(YData[i].RNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
                UPDATE_DATA_VALUE(i, 10, double.Parse(YData[i].RNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
                UPDATE_DATA_VALUE(i, 11, double.Parse(YData[i].RNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            }
            for (int i = 0; i < ZData.Count; i++)
            {
                UPDATE_DATA_VALUE(i, 12, double.Parse(ZData[i].LNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
                UPDATE_DATA_VALUE(i, 13, double.Parse(ZData[i].LNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
                UPDATE_DATA_VALUE(i, 14, double.Parse(ZData[i].LNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
                UPDATE_DATA_VALUE(i, 15, double.Parse(ZData[i].RNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
                UPDATE_DATA_VALUE(i, 16, double.Parse(ZData[i].RNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
                UPDATE_DATA_VALUE(i, 17, double.Parse(ZData[i].RNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));                
            }

            HasArm = _mapData.bandingRN.Count > 0;

            if (HasArm)
            {
                UpdateArmData();
            }

            HasDual = _mapData.m_deaMapType == EDeaMapFileType.DeaDual;

            if (HasDual)
            {
                UpdateDualData();
            }
        }

        /// <summary>
        /// Row i of DData is written to the item of operations 18 to 23 it was read from.
        /// </summary>
        private void UpdateDualData()
        {
            const int dualLnx = 18, dualLny = 19, dualLnz = 20, dualRnx = 21, dualRny = 22, dualRnz = 23;

            for (int i = 0; i < DData.Count; i++)
            {
                _mapData.axisOperation[dualLnx]
                    .dataItem[_dualRows[i]].deviation[0] = double.Parse(DData[i].LNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                _mapData.axisOperation[dualLny]
                    .dataItem[_dualRows[i]].deviation[0] = double.Parse(DData[i].LNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                _mapData.axisOperation[dualLnz]
                    .dataItem[_dualRows[i]].deviation[0] = double.Parse(DData[i].LNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                _mapData.axisOperation[dualRnx]
                    .dataItem[_dualRows[i]].deviation[0] = double.Parse(DData[i].RNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                _mapData.axisOperation[dualRny]
                    .dataItem[_dualRows[i]].deviation[0] = double.Parse(DData[i].RNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                _mapData.axisOperation[dualRnz]
                    .dataItem[_dualRows[i]].deviation[0] = double.Parse(DData[i].RNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);               
            }
        }

        /// <summary>
        /// Row i of AData is written to the index of the three banding lists it was read from; a
        /// list that ends before that index is not written, as in UPDATE_DATA_VALUE.
        /// </summary>
        private void UpdateArmData()
        {
            for (int i = 0; i < AData.Count; i++)
            {
                if (_armRows[i] < _mapData.bandingRN.Count)
                    _mapData.bandingRN[_armRows[i]] = double.Parse(AData[i].RN, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                if (_armRows[i] < _mapData.bandingRP.Count)
                    _mapData.bandingRP[_armRows[i]] = double.Parse(AData[i].RP, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                if (_armRows[i] < _mapData.bandingY.Count)
                    _mapData.bandingY[_armRows[i]] = double.Parse(AData[i].Y, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Appends X rows with only Axis set, from StartX up to but not including EndX, in steps of
        /// StepX; e.g. 0, 10 and 5 add rows at 0 and 5. The rows' other fields are not assigned
        /// here.
        /// </summary>
        private void OnSendData(object obj)
        {
            if (obj is MapInitData initData)
            {
                for (var i = initData.StartX; i < initData.EndX; i += initData.StepX)
                {
                    var item = new MapAxisXData();
                    item.Axis = i;                    
                    XData.Add(item);
                }
                OnPropertyChanged("XData");
            }
        }

        /// <summary>
        /// Empties all five grids, rebuilds Config and reads the map again from _nativeMap's
        /// current path, using _type.
        /// </summary>
        private void ReloadMap()
        {
            XData.Clear();
            YData.Clear();
            ZData.Clear();
            AData.Clear();
            DData.Clear();
            // InitConfig gets NewModel, which only matters for EHexagonBSDEA; the other types
            // ignore the model.
            InitConfig(_type, _nativeMap, NewModel);
            LoadMap(_type, _nativeMap);
            // As in the constructor, refilling the collections is no change.
            _wasChanged = false;
        }

        /// <summary>
        /// Applies the grid values, then writes _mapData in the NewType format to NewName. A
        /// separate list is passed, so _changedParametersList is not altered. A failed conversion
        /// keeps the map's path and clears NewName, so the editor stays on its map.
        /// </summary>
        public bool Convert()
        {
            Apply();
            var path = _nativeMap.FullPath;
            _nativeMap.FullPath = NewName;
            var changedParametersList = new List<string>();
            if (_nativeMap.SaveMap(_mapData, NewType, ref changedParametersList))
                return true;
            _nativeMap.FullPath = path;
            NewName = null;
            return false;
        }

        /// <summary>
        /// Any Parameter coming from the property grid sets _wasPropertyGridChanged. A change to
        /// "2nd Arm machine", matched ignoring case, negates every Y position, e.g. 25 becomes -25,
        /// and a second change negates them back. The new collection holds the same row objects, so
        /// the rows themselves are flipped and YData's setter raises the change.
        /// </summary>
        private void OnMapPropertyChanged(object obj)
        {
            if (obj is Parameter param)
            {
                if (param.Name is string name)
                {
                    if (name.Equals("2nd Arm machine", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var tempCol = new ObservableCollection<MapAxisData>(YData);
                        foreach (var item in tempCol)
                        {
                            item.Axis *= -1;
                        }
                        YData = tempCol;
                    }
                }
                _wasPropertyGridChanged = true;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the current tab's axis positions in row order, or an empty collection for an
        /// index outside 0 to 4. They line up with GetGraphData's values only when every row
        /// parses.
        /// </summary>
        public ObservableCollection<double> GetHAxisLabels()
        {
            var result = new ObservableCollection<double>();

            if (SelectedIndex == 0)
            {
                foreach (var i in XData)
                {
                    result.Add(i.Axis);
                }
            }
            else if (SelectedIndex == 1)
            {
                foreach (var i in YData)
                {
                    result.Add(i.Axis);
                }                
            }
            else if (SelectedIndex == 2)
            {
                foreach (var i in ZData)
                {
                    result.Add(i.Axis);
                }
            }
            else if (SelectedIndex == 3)
            {
                foreach (var i in AData)
                {
                    result.Add(i.Axis);
                }
            }
            else if (SelectedIndex == 4)
            {
                foreach (var i in DData)
                {
                    result.Add(i.Axis);
                }
            }

            return result;
        }

        /// <summary>
        /// Collects the selected column of the current tab as numbers. Rows that fail to parse are
        /// left out and turn the bool false; e.g. rows "1.0", "x" and "2.0" give [1, 2] and false.
        /// With no column chosen, column 1 is used. Column 0 adds nothing and keeps the bool true.
        /// </summary>
        public KeyValuePair<ObservableCollection<double>, bool> GetGraphData()
        {
            var result = new ObservableCollection<double>();
            bool hasRawValues = true;
            if (SelectedIndex == 0)
            {
                foreach (var v in XData)
                {
                    // &= keeps the flag false once any row has failed to parse.
                    hasRawValues &= GetXDataValue(ref result, v);
                }
            }
            else if (SelectedIndex == 1)
            {
                foreach (var v in YData)
                {
                    hasRawValues &= GetDataValue(ref result, v);
                }
            }
            else if (SelectedIndex == 2)
            {

                foreach (var v in ZData)
                {
                    hasRawValues &= GetDataValue(ref result, v);
                }
            }
            else if (SelectedIndex == 3)
            {
                foreach (var v in AData)
                {
                    hasRawValues &= GetDataValueArmParameters(ref result, v);
                }
            }
            else if (SelectedIndex == 4)
            {
                foreach (var v in DData)
                {
                    hasRawValues &= GetDataValue(ref result, v);
                }
            }
            return new KeyValuePair<ObservableCollection<double>, bool>(result, hasRawValues);
        }

        /// <summary>
        /// Columns 1 to 3 read RN, RP and Y. Any other column adds nothing and reports success.
        /// </summary>
        private bool GetDataValueArmParameters(ref ObservableCollection<double> values, ArmParameters v)
        {
            int column = CellInfo.Column?.DisplayIndex ?? 1;
            var val = 0.0;
            var result = true;
            
            switch (column)
            {
                case 1:
                    result = double.TryParse(v.RN, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val);
                    if (result) values.Add(val);
                    break;
                case 2:
                    result = double.TryParse(v.RP, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val);
                    if (result) values.Add(val);
                    break;
                case 3:
                    result = double.TryParse(v.Y, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val);
                    if (result) values.Add(val);
                    break;
            }

            return result;            
        }

        /// <summary>
        /// Columns 1 to 7 read the six L and R fields and then LXX2. A row whose LXX2 is unset
        /// fails to parse, so it is left out and reports false.
        /// </summary>
        private bool GetXDataValue(ref ObservableCollection<double> values, MapAxisXData v)
        {
            int column = CellInfo.Column?.DisplayIndex ?? 1;
            var val = 0.0;
            var result = true;
            switch (column)
            {
                case 1:
                    result = double.TryParse(v.LNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val);
                    if (result) values.Add(val);
                    break;
                case 2:
                    result = double.TryParse(v.LNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val);
                    if (result) values.Add(val);
                    break;
                case 3:
                    result = double.TryParse(v.LNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val);
                    if (result) values.Add(val);
                    break;
                case 4:
                    result = double.TryParse(v.RNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val);
                    if (result) values.Add(val);
                    break;
                case 5:
                    result = double.TryParse(v.RNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val);
                    if (result) values.Add(val);
                    break;
                case 6:
                    result = double.TryParse(v.RNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val);
                    if (result) values.Add(val);
                    break;
                case 7:
                    result = double.TryParse(v.LXX2, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val);
                    if (result) values.Add(val);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Same as GetXDataValue without column 7, for Y, Z and dual rows.
        /// </summary>
        private bool GetDataValue(ref ObservableCollection<double> values, MapAxisData v)
        {
            int column = CellInfo.Column?.DisplayIndex ?? 1;
            var val = 0.0;
            var result = true;
            switch (column)
            {
                case 1:
                    result = double.TryParse(v.LNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val);
                    if (result) values.Add(val);
                    break;
                case 2:
                    result = double.TryParse(v.LNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val);
                    if (result) values.Add(val);
                    break;
                case 3:
                    result = double.TryParse(v.LNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val);
                    if (result) values.Add(val);
                    break;
                case 4:
                    result = double.TryParse(v.RNX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val);
                    if (result) values.Add(val);
                    break;
                case 5:
                    result = double.TryParse(v.RNY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val);
                    if (result) values.Add(val);
                    break;
                case 6:
                    result = double.TryParse(v.RNZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val);
                    if (result) values.Add(val);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Lets other code mark the grid as edited; OnBackCommand then treats the edit as an
        /// unapplied change.
        /// </summary>
        public void    DataChanged()
        {
            _wasChanged = true;
        }

        public bool    WasChanged()
        {
            return _wasSaved;
        }

        /// <summary>
        /// Enables the paste menu when the clipboard holds text. An empty clipboard leaves
        /// CanExecuteMenuCommand as it was.
        /// </summary>
        public void CheckClipboard()
        {
            if (Clipboard.GetText().Length != 0)
            {
                CanExecuteMenuCommand = true;
                OnPropertyChanged("CanExecuteMenuCommand");
            }
        }
    }
}
