/*
 * Code-behind for an editor window whose state lives in an XmViewModelEditor, to which the
 * handlers connect the tabbed data grids, the chart ucGraph and an Xceed property grid. Grid
 * handlers walk the visual tree to a cell or header to set CellInfo, the selection and the menus.
 * They also check typed and pasted text as current-culture numbers of magnitude at most 10000, and
 * set the view model flags that tab switching, menus and closing obey. A property edit is checked
 * when its value changes, which fills p and the validity fields. It is settled when its editor
 * loses keyboard focus, which reads those fields and notifies the Mediator, so the two steps must
 * run in that order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;
using static DalnoVel.Commands.Globals;
using DalnoVel.UIControls;
using DalnoVel.Utils;
using static DalnoVel.Utils.Utils;
using System.ComponentModel;
using System.Windows.Markup;
using System;
using DalnoVelWrapper;
using DalnoVel.ViewModels;

namespace DalnoVel
{
    /// <summary>
    /// Interaction logic for EditorWindow.xaml
    /// </summary>
    public partial class EditorWindow : Window
    {
        #region Private Members

        /// <summary>
        /// False after a header click finds GetGraphData reporting invalid data. The graph then
        /// keeps its old content until DataGrid_LostFocus sets this back to true and redraws.
        /// </summary>
        private bool m_isDataValid = true;
        /// <summary>
        /// Result of the last range check in HandleLinearity or HandleSquareness; false means the
        /// converted magnitude passed 10000. The checks run when the property editor loses keyboard
        /// focus read it to decide whether to restore the stored value, and set it back to true
        /// after a restore.
        /// </summary>
        private bool m_isPropertyGridDataValid = true;
        /// <summary>
        /// Holds the map data, the flags and the undo manager. It is created once in the
        /// constructor and serves as the window's DataContext.
        /// </summary>
        private readonly XmViewModelEditor _xmViewModelEditor;
        /// <summary>
        /// Set when a property value was changed or restored through the Mediator. The next change
        /// of selected property item calls PropGrid.Update and clears it.
        /// </summary>
        private bool m_isNeedUpdate = false;
        /// <summary>
        /// Context menu taken from the first tab's grid in the constructor. Right-click handling
        /// removes a grid's menu over cells and over the first column header, and puts this one
        /// back over any other header.
        /// </summary>
        private ContextMenu gridContextMenu;
        /// <summary>
        /// Set when the user chooses not to apply changes on closing, so the 10000 check on grid
        /// focus loss shows no dialog while the window closes. A TextBox losing focus in the grid
        /// sets it back to false.
        /// </summary>
        private bool m_isClosing;
        /// <summary>
        /// Header highlighted by the last header click; its background is cleared when another
        /// header is clicked.
        /// </summary>
        private DataGridColumnHeader _prevHeader;
        /// <summary>
        /// PropertyName recorded by HandleLinearity or HandleSquareness. The checks run on focus
        /// loss apply their range tests only to the item with this name.
        /// </summary>
        private string m_changedPropName;
        /// <summary>
        /// Describes the last property-grid change. It is built in
        /// PropertyGrid_PropertyValueChanged and renamed by the category handlers, and later
        /// handlers send this same instance through the Mediator, so it always carries the values
        /// of the last change.
        /// </summary>
        private Parameter p;
        /// <summary>
        /// Last cell text that parsed as a number, or the text the cell had when it got focus. It
        /// restores a cell left empty or holding only minus signs, and a rejected paste.
        /// </summary>
        private string m_oldText;
        /// <summary>
        /// Cell text when the editor got focus. It is not updated while typing, so the edit-ending
        /// handler can tell whether the text really changed, and an entry above 10000 is put back
        /// to it.
        /// </summary>
        private string m_initialText;
        /// <summary>
        /// True only while the 10000 dialog of PropertyGrid_PropertyValueChanged is on screen.
        /// </summary>
        private bool m_msgBoxIsUp = false;

        #endregion

        /// <summary>
        /// Header text and index of the last tab that was accepted. A switch refused because of an
        /// invalid entry selects this index again.
        /// </summary>
        private string previousTabName = string.Empty;
        private int m_currentSelectedTabIndex = 0;

        #region Constructors

        /// <summary>
        /// Constructor which initializes the member variables
        /// </summary>
        /// <param name="type"></param>
        /// <param name="map"></param>
        /// <param name="mapData"></param>
        /// <param name="model"></param>
        /// <param name="scen"></param>
        public EditorWindow(ControllerType type, Map map, EditorMapFile mapData, ControllerModel model, Scenario scen)
        {
            // Must come first: tb1, ucGraph and tabs1, used below, exist only once the XAML has
            // been loaded.
            InitializeComponent();
           
            // All constructor arguments go to the view model; the handlers reach the map data, the
            // flags and the undo steps only through it.
            _xmViewModelEditor = new XmViewModelEditor(type, map, mapData, model, scen);
            this.DataContext = _xmViewModelEditor;

            m_isClosing = false;

            // A close callback is supplied only when the view model has none, so a callback that
            // is already set is kept.
            if (_xmViewModelEditor.CloseAction == null)
            {
                _xmViewModelEditor.CloseAction = new Action(() => this.Close());
            }

            // Hides the toolbar's overflow button when its template holds an element named
            // OverflowButton; a template without one is left alone.
            if (tb1.Template.FindName("OverflowButton", tb1) is ButtonBase button)
                button.Visibility = Visibility.Collapsed;

            // The first chart uses the graph data as GetGraphData returns it, without the validity
            // flag that the header click checks.
            ObservableCollection<ChartRequestInfo> newRequestList = new ObservableCollection<ChartRequestInfo>();
            newRequestList.Add(new ChartRequestInfo(_xmViewModelEditor.GetHAxisLabels(),
                _xmViewModelEditor.GetGraphData().Key,
                ChartLineType.BezierKnotsType));

            ucGraph.RequestData = newRequestList;

            // The first tab must hold a DataGrid that carries the shared context menu. That menu
            // is kept so it can be put back on any tab's grid later.
            var firstTab = tabs1.Items[0] as TabItem;
            var dGrid = firstTab.Content as DataGrid;
            gridContextMenu = dGrid.ContextMenu;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// handles the preview right click event on the datagrid cells and cell header, which checks the clipboard
        /// and handles the context menu opening acccordingly.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandlePreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Runs on every right click, before any decision about the menu, even when the click
            // falls outside a grid.
            _xmViewModelEditor.CheckClipboard();
            var current = (DependencyObject)e.OriginalSource;
            var dg = (tabs1.SelectedItem as TabItem)?.Content as DataGrid;
            if (dg != null)
            {
                // Walks up from the clicked element until it reaches a cell, a header or the root.
                // A click on neither leaves the grid's menu as it is.
                while (current != null && !(current is DataGridCell) && !(current is DataGridColumnHeader))
                { current = VisualTreeHelper.GetParent(current); }
                if (current is DataGridCell)
                {
                    // Right-clicking a cell shows no grid menu. The menu only comes back through a
                    // right click on a header other than the first.
                    dg.ContextMenu = null;
                }
                else
                {
                    var columnHeader = current as DataGridColumnHeader;
                    // CellInfo gets the integer 0 as its item and the header's column, so a menu
                    // command run next knows the column without a row.
                    if (columnHeader != null)
                        _xmViewModelEditor.CellInfo = new DataGridCellInfo(0, columnHeader.Column);
                    if (columnHeader != null)
                    {
                        // The first column (DisplayIndex 0) gets no menu; any other header gets
                        // the saved menu back.
                        if (columnHeader.DisplayIndex == 0)
                        { if (dg.ContextMenu != null) { dg.ContextMenu = null; } }
                        else
                        {
                            dg.ContextMenu = gridContextMenu;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the double click event on the datagrid cells, which selects the entire column of the double clicked cell.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject current = (DependencyObject)e.OriginalSource;
            var dg = (tabs1.SelectedItem as TabItem)?.Content as DataGrid;
            if (dg != null)
            {
                while (current != null && !(current is DataGridCell) && !(current is DataGridColumnHeader))
                { current = VisualTreeHelper.GetParent(current); }
                // A double click on a cell selects that whole column: one cell per row is added,
                // and CellInfo ends on the cell of the last row. With no rows the selection is
                // just cleared and CellInfo keeps its earlier value.
                if (current != null && current is DataGridCell)
                {
                    var cell = (DataGridCell)current;
                    dg.SelectedCells?.Clear();
                    foreach (var t in dg.Items)
                    {
                        dg.SelectedCells?.Add(new DataGridCellInfo(t, cell.Column));
                        _xmViewModelEditor.CellInfo = new DataGridCellInfo(t, cell.Column);
                    }
                    dg.Focus();
                }
                // Marked handled whenever a grid is shown, including a double click on a header or
                // on an empty area of the grid.
                e.Handled = true;
            }
        }
        
        /// <summary>
        /// Handles the click event on the datagrid headers, which selects the entire column by clicking on the header of that column and updates the graph.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHeaderClick(object sender, RoutedEventArgs e)
        {
            var header = sender as DataGridColumnHeader;
            var dg = (tabs1.SelectedItem as TabItem)?.Content as DataGrid;
            if (dg != null)
            {
                if (header != null)
                {
                    // ClearValue is used instead of a fixed brush, so the previous header falls
                    // back to its style's background.
                    if (_prevHeader != null)
                    {
                        _prevHeader.ClearValue(BackgroundProperty);
                    }
                    _prevHeader = header;
                    header.Background =
                        new SolidColorBrush(Color.FromRgb(180, 230, 255));
                    dg.SelectedCells?.Clear();

                    // The first column is never selected through its header. The selection is only
                    // cleared, and CellInfo keeps its earlier column.
                    if (header.DisplayIndex != 0)
                    {
                        foreach (var t in dg.Items)
                        {
                            dg.SelectedCells?.Add(new DataGridCellInfo(t, header.Column));
                            _xmViewModelEditor.CellInfo = new DataGridCellInfo(t, header.Column);
                        }
                    }
                    // The graph is redrawn for CellInfo's column, which after a click on the first
                    // header is still the previously chosen column, if there is one. When
                    // GetGraphData reports invalid data, the graph keeps its old content and
                    // m_isDataValid stays false until the grid loses focus.
                    if (_xmViewModelEditor.CellInfo.Column != null && _xmViewModelEditor.CellInfo.Column.DisplayIndex != 0)
                    {
                        ObservableCollection<ChartRequestInfo> newRequestList = new ObservableCollection<ChartRequestInfo>();
                        var graphData = _xmViewModelEditor.GetGraphData();
                        m_isDataValid = graphData.Value;
                        var graphList = graphData.Key;

                        if (m_isDataValid)
                        {
                            newRequestList.Add(new ChartRequestInfo(_xmViewModelEditor.GetHAxisLabels(),
                                graphList,
                                ChartLineType.BezierKnotsType));

                            ucGraph.RequestData = newRequestList;
                        }
                    }
                    dg.Focus();
                }
                // Marked handled whenever a grid is shown, even when the sender is not a header.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles the property value changed event of  the property grid, and does the validations like, can't have value greater than 10000.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PropertyGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Every change goes into a new p, replacing the one that later handlers read. Name
            // starts as the Description, and HandleLinearity and HandleSquareness replace it with
            // the PropertyName.
            PropertyItem source = (PropertyItem)e.OriginalSource;
            if (source != null)
            {
                p = new Parameter();
                p.Name = source.Description;
                p.NewValue = e.NewValue;
                p.OldValue = e.OldValue;
                string selectedPropertyName = source.DisplayName;

                // Validation applies only to string values whose text differs. Other value types
                // go straight to the change notification.
                if (p.NewValue is string && p.OldValue is string && (string)p.NewValue != (string)p.OldValue)
                {
                    bool isMinus = false;
                    if (source.Value != null)
                    {
                        // isMinus is true for text made only of minus signs, such as "-" or "--",
                        // and false for empty text.
                        isMinus = ((source.Value.ToString().All(c => c == '-')) && (source.Value.ToString() != string.Empty));

                        // Accepted input is a current-culture number with an optional sign and
                        // decimal point, such as "-1.5", a text of minus signs, or, per the next
                        // line, True or False. Group separators and spaces make the parse fail.
                        bool res = double.TryParse(source.Value.ToString(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                                    CultureInfo.CurrentCulture, out var value) || isMinus;
                        // The grid edits a flag, such as the DEA "2nd Arm machine", as the text True
                        // or False, which is kept and reported like a number.
                        res = res || bool.TryParse(source.Value.ToString(), out _);
                        bool isSourceValueString = (source.Value is string);

                        // For non-numeric text such as "abc", properties other than the
                        // FileActivation and SAxis display names get the old value back, written
                        // with this handler detached so the write does not run it again. Empty
                        // text is kept so the focus-loss handler can reset it. In every case the
                        // method returns here, so no PropertyGridChanged message is sent.
                        if (!res && isSourceValueString)
                        {
                            if (selectedPropertyName != (string)Application.Current.Resources["FileActivation"] &&
                                selectedPropertyName != (string)Application.Current.Resources["SAxis"])
                            {
                                //if there are unwanted text then 'old - value' is used instead of new value
                                PropGrid.PropertyValueChanged -= PropertyGrid_PropertyValueChanged;
                                if ((string)source.Value != string.Empty)
                                {
                                    source.Value = e.OldValue;
                                    e.NewValue = e.OldValue;
                                }
                                PropGrid.PropertyValueChanged += PropertyGrid_PropertyValueChanged;
                            }
                            e.Handled = true;
                            return;
                        }

                        // value is 0 when the text was only minus signs or a bool, so those pass.
                        // For "12000" or "-10000.5" the dialog is shown, the old value is written
                        // back with the handler detached, and nothing is sent; "10000" passes.
                        bool isValueMoreThanTenK = (Math.Abs(value) > 10000);
                        if (isValueMoreThanTenK)
                        {
                            CustomMessageBoxWindow customMessageBoxWindow = new CustomMessageBoxWindow((string)Application.Current.Resources["TenThousandValue"],
                                                                                                        (string)Application.Current.Resources["InvalidValueStr"],
                                                                                                        MessageBoxButton.OK,
                                                                                                        MessageBoxImage.Hand);
                            // The flag is cleared again as soon as ShowDialog returns, that is,
                            // when the user closes the box.
                            m_msgBoxIsUp = true;
                            customMessageBoxWindow.ShowDialog();
                            m_msgBoxIsUp = false;
                            PropGrid.PropertyValueChanged -= PropertyGrid_PropertyValueChanged;
                            source.Value = e.OldValue;  //bigger than 10000 - back to value
                            e.NewValue = e.OldValue;
                            PropGrid.PropertyValueChanged += PropertyGrid_PropertyValueChanged;
                            return;
                        }

                    }
                    // Only these two controller types record the category range check. For other
                    // types, m_changedPropName and m_isPropertyGridDataValid keep their earlier
                    // values.
                    if (_xmViewModelEditor._type == ControllerType.Nikon || _xmViewModelEditor._type == ControllerType.EZeissCAA)
                    {
                        HandleLKAndZeiss(source, isMinus);
                    }
                }
                // Reached for every value type unless a validation step above returned. Only a
                // real change of a string, double, bool or decimal value is sent.
                if (WasValueChanged(p))
                {
                    Mediator.Instance.NotifyColleagues(ViewModelMessages.PropertyGridChanged, p);
                }
            }
        }

        /// <summary>
        /// Reports a change only when both values have the same one of four types and differ, e.g.
        /// "1.5" to "2" or 1.0 to 2.0. A null on either side, mixed types such as a string and a
        /// double, or any other type, such as int, counts as no change.
        /// </summary>
        private bool WasValueChanged(Parameter p)
        {
            var strCompare = p.NewValue is string && p.OldValue is string;
            var dblCompare = p.NewValue is double && p.OldValue is double;
            var boolCompare = p.NewValue is bool && p.OldValue is bool;
            var decCompare = p.NewValue is decimal && p.OldValue is decimal;
            if ((strCompare && (string)p.NewValue != (string)p.OldValue) ||
                           (dblCompare && (double)p.NewValue != (double)p.OldValue) ||
                           (boolCompare && (bool)p.NewValue != (bool)p.OldValue) ||
                           (decCompare && (decimal)p.NewValue != (decimal)p.OldValue))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Common method to validate the property grid values for linearity and squareness.
        /// </summary>
        /// <param name="src_"></param>
        /// <param name="isMinus_"></param>
        private void HandleLKAndZeiss(PropertyItem src_, bool isMinus_)
        {
            // Text made only of minus signs is left for the focus-loss handler. Anything else,
            // including empty text, goes to the category handler.
            bool isStringEmpty = (src_.Value.ToString() == string.Empty);
            if (!isMinus_ || isStringEmpty)
            {
                // The item's category chooses the handler. Items of any other category are not
                // recorded.
                if (((CustomPropertyItem)src_).Category.Equals("Linearity") && !(p.NewValue == p.OldValue))
                {
                    HandleLinearity(src_, isStringEmpty);
                }
                else if (((CustomPropertyItem)src_).Category.Equals("Squareness") && !(p.NewValue == p.OldValue))
                {
                    HandleSquareness(src_, isStringEmpty);
                }
            }
        }

        /// <summary>
        /// Validates the property grid values entered for Squareness.
        /// </summary>
        /// <param name="src_"></param>
        /// <param name="isStringEmpty_"></param>
        private void HandleSquareness(PropertyItem src_, bool isStringEmpty_)
        {
            // p.Name switches from the Description to the PropertyName, which the focus-loss
            // handler compares with m_changedPropName.
            p.Name = src_.PropertyName;
            string propertyName = (string)p.Name;
            decimal value = 0;

            // Only names of exactly nine characters are range-checked. The new value is read as
            // arc seconds and converted to microns per meter, with empty text counted as 0. A
            // converted magnitude above 10000 clears m_isPropertyGridDataValid, while exactly
            // 10000 is still valid.
            if (propertyName.Length == 9)
            {
                value = (decimal)ArcSecondsToMicronsPerMeter(Convert.ToDouble(isStringEmpty_ ? 0 : p.NewValue));

                bool isValueMoreThanTenK = (Math.Abs(value) > 10000);

                if (isValueMoreThanTenK)
                {
                    m_isPropertyGridDataValid = false;
                    m_changedPropName = (string)p.Name;
                }
                else
                {
                    m_changedPropName = (string)p.Name;
                    m_isPropertyGridDataValid = true;
                }
            }
            else
            {
                // Other names are recorded, and m_isPropertyGridDataValid keeps whatever the last
                // check set.
                m_changedPropName = (string)p.Name;
            }
        }

        /// <summary>
        /// Validates the property grid values entered for Linearity.
        /// </summary>
        /// <param name="src_"></param>
        /// <param name="isStringEmpty_"></param>
        private void HandleLinearity(PropertyItem src_, bool isStringEmpty_)
        {
            p.Name = src_.PropertyName;
            string propertyName = (string)p.Name;
            decimal value = 0;

            // Only names of exactly two characters are range-checked, after the new value is
            // converted as a factor to microns per meter; empty text counts as 0. The same limit
            // of 10000 on the magnitude sets m_isPropertyGridDataValid.
            if (propertyName.Length == 2)
            {
                value = (decimal)ConvertFactorToMicronPerMeter(Convert.ToDouble(isStringEmpty_ ? 0 : p.NewValue));

                bool isValueMoreThanTenK = (Math.Abs(value) > 10000);

                if (isValueMoreThanTenK)
                {
                    m_isPropertyGridDataValid = false;
                    m_changedPropName = (string)p.Name;
                }
                else
                {
                    m_changedPropName = (string)p.Name;
                    m_isPropertyGridDataValid = true;
                }
            }
            else
            {
                // Other names are recorded without changing m_isPropertyGridDataValid.
                m_changedPropName = (string)p.Name;
            }
        }

        /// <summary>
        /// Checks if file had changed after the last save of if the locale had changed.
        /// </summary>
        /// <returns></returns>
        public bool WasChanged()
        {
            return _xmViewModelEditor.WasChanged();
        }

        /// <summary>
        /// Checks if the file was saved by the user at least once.
        /// </summary>
        /// <returns></returns>
        public bool WasSavedAtLeastOnce()
        {
            return _xmViewModelEditor._wasSavedAtLeastOnce;
        }

        /// <summary>
        /// Gets the list of the changed parameters.
        /// </summary>
        /// <returns></returns>
        public List<string> GetChangedParamsList() => _xmViewModelEditor._changedParametersList;

        /// <summary>
        /// Checks whether the tab selection is valid or not.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabCtrl = sender as TabControl;
            var newItem = tabCtrl.SelectedItem as TabItem;

            // Tabs are told apart by header text. A call whose header equals the last accepted one
            // does nothing, so the reselect below ends quietly when it raises this handler again
            // with the old header.
            var newTabName = newItem.Header.ToString();
            if (newTabName != previousTabName)
            {
                // While any entry is invalid, the switch is refused and the last accepted index is
                // selected again, which keeps the user on the tab with the bad value.
                if (_xmViewModelEditor.invalidFlag)
                {
                    e.Handled = true;
                    tabCtrl.SelectedIndex = m_currentSelectedTabIndex;
                }
                else
                {
                    // On an accepted switch, CanDoOperations runs for the newly selected tab
                    // before its name and index are stored.
                    _xmViewModelEditor.CanDoOperations();
                    previousTabName = newTabName;
                    m_currentSelectedTabIndex = tabCtrl.SelectedIndex;
                }
            }
        }

        /// <summary>
        /// validates the datagrid cell on the edit ending.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Edits ended by the back command are ignored entirely: no zeroing, no undo step and
            // no redraw.
            if (!_xmViewModelEditor._fromBackCommand)
            {
                if (e.EditingElement is TextBox senderTextBox)
                {
                    string strText = senderTextBox.Text;
                    bool res = double.TryParse(strText, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                        CultureInfo.CurrentCulture, out var value);
                    // Empty or unparsable text, e.g. "abc" or "1,2,3", becomes zero with ten
                    // decimals in the current culture and counts as a data change. strText keeps
                    // the typed text, so the comparison with m_initialText below uses what was
                    // typed.
                    if (String.IsNullOrWhiteSpace(strText) || res == false)
                    {
                        senderTextBox.Text = 0d.ToString("f10");
                        _xmViewModelEditor.DataChanged();
                        res = true;
                    }
                    // The graph is redrawn only for a column other than the first, only when the
                    // text differs from what the cell held on focus, and not while any entry is
                    // invalid. The grid writes the edit into the row only after this event, so the
                    // undo step and the graph are taken once it has; the step goes to the edited
                    // tab even when the edit ends because another tab was clicked.
                    if (res && _xmViewModelEditor.CellInfo.Column != null &&
                        _xmViewModelEditor.CellInfo.Column.DisplayIndex != 0 &&
                        strText != m_initialText && !_xmViewModelEditor.invalidFlag)
                    {
                        var columnNumber = _xmViewModelEditor.CellInfo.Column.DisplayIndex;
                        List<double> xValues = _xmViewModelEditor.GetColumnData(columnNumber);
                        var tab = _xmViewModelEditor.SelectedIndex;
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _xmViewModelEditor._undoRedoManager.AddStep(_xmViewModelEditor, tab);
                            _xmViewModelEditor.CanDoOperations();
                            ObservableCollection<ChartRequestInfo> newRequestList = new ObservableCollection<ChartRequestInfo>();
                            newRequestList.Add(new ChartRequestInfo(_xmViewModelEditor.GetHAxisLabels(),
                                _xmViewModelEditor.GetGraphData().Key,
                                ChartLineType.BezierKnotsType));
                            ucGraph.RequestData = newRequestList;
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Handles the closing event of the editor window, where it asks the user to save the changes or not before closing the editor window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ed1_Closing(object sender, CancelEventArgs e)
        {
            // The prompt appears for changes not applied yet, from the grids or the property grid,
            // and never when closing is driven by the back command. Apply clears both flags.
            if ((_xmViewModelEditor._wasChanged || _xmViewModelEditor._wasPropertyGridChanged) && !_xmViewModelEditor._fromBackCommand)
            {
                MessageBoxResult result = ShowQuestion((string)Application.Current.Resources["ChangesNotApplied"]);
                if (result == MessageBoxResult.Yes)
                {
                    // Apply runs only when no entry is invalid. Otherwise a message is shown, the
                    // one about the 10000 limit when tenThousandMsgFlag is set, and closing is
                    // cancelled so the value can be corrected.
                    if (!_xmViewModelEditor.invalidFlag)
                    {
                        _xmViewModelEditor.Apply();
                    }
                    else
                    {
                        CustomMessageBoxWindow invalidValueBox = new CustomMessageBoxWindow((string)Application.Current.Resources["InvalidValue"],
                                                 (string)Application.Current.Resources["InvalidValueStr"],
                                                 MessageBoxButton.OK,
                                                 MessageBoxImage.Hand);
                        CustomMessageBoxWindow tenThousandValueBox = new CustomMessageBoxWindow((string)Application.Current.Resources["TenThousandValue"],
                                                 (string)Application.Current.Resources["InvalidValueStr"],
                                                 MessageBoxButton.OK,
                                                 MessageBoxImage.Hand);
                        if (_xmViewModelEditor.tenThousandMsgFlag)
                        {
                            tenThousandValueBox.ShowDialog();
                        }
                        else
                        {
                            invalidValueBox.ShowDialog();
                        }
                        e.Cancel = true;
                    }

                }
                else if (result == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                }
                else
                {
                    // Choosing No discards the grid changes: _wasChanged is cleared while
                    // _wasPropertyGridChanged is left as it is, and m_isClosing keeps the grid's
                    // 10000 dialog from appearing while the window goes away.
                    _xmViewModelEditor._wasChanged = false;
                    m_isClosing = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Handles the size changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ed1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Minimum and maximum width are both set to a fifth of the window width, which fixes
            // the property grid's width; a window 1000 wide gives 200.
            double newWidth = e.NewSize.Width;
            _xmViewModelEditor.propGridMinWidth = newWidth / 5;
            _xmViewModelEditor.propGridMaxWidth = newWidth / 5;
        }

        /// <summary>
        /// Handles the preview text input event of the datagrid cells.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridCell_PreviewTextInput(object sender, TextCompositionEventArgs e_)
        {
            if (e_.Source is TextBox tb)
            {
                // Preview input arrives before the text box changes. testString is the text as it
                // would be with the input inserted at the selection start and the selection not
                // removed; e.g. "12" fully selected from position 0, with "5" typed, gives "512".
                string testString = tb.Text.Insert(tb.SelectionStart, e_.Text);
                string strSelected = tb.SelectedText;
                // True when a minus is typed while the selection covers all existing text. This
                // includes typing "-" into an empty box: "" becomes "-", and length 1 - 1 equals
                // the selection length 0.
                bool isMinusPartOfSelectedText = (e_.Text.All(c => c == '-') && (testString.Length - 1 == strSelected.Length));
                bool isValueMoreThanTenK = (double.TryParse(testString, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                                CultureInfo.CurrentCulture, out var value) ? Math.Abs(value) > 10000 : false);

                // A minus or a number typed over a selection that covers the whole text replaces
                // the text outright; e.g. "12" selected and "5" typed leaves "5", with the caret
                // at the end.
                if (isMinusPartOfSelectedText ||
                    (strSelected != string.Empty &&
                    double.TryParse(e_.Text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                     CultureInfo.CurrentCulture, out _) &&
                    (testString.Length - 1 == strSelected.Length)))
                {
                    tb.Text = e_.Text;
                    e_.Handled = true;
                    tb.CaretIndex = tb.Text.Length;
                    // isUnsignedNumber is true for unsigned digits and decimal points, so a lone '-'
                    // replacing the text does not mark the map as changed.
                    bool isUnsignedNumber = double.TryParse(e_.Text, NumberStyles.AllowDecimalPoint,
                                                            CultureInfo.CurrentCulture, out _);
                    if (isUnsignedNumber)
                    {
                        _xmViewModelEditor._wasChanged = true;
                        _xmViewModelEditor._wasSaved = false;
                    }
                }
                else
                {
                    // Otherwise the input is allowed only if the resulting text still parses, so
                    // "1.5" plus "x" is blocked while "1.5" plus "7" passes. A result above 10000
                    // still goes through, but it marks the entry invalid and selects the 10000
                    // message for closing; TextBox_TextChanged clears both flags once the value is
                    // back in range.
                    if (isValueMoreThanTenK)
                    {
                        _xmViewModelEditor.invalidFlag = true;
                        _xmViewModelEditor.tenThousandMsgFlag = true;
                    }

                    var result = double.TryParse(testString, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                                CultureInfo.CurrentCulture, out _);
                    e_.Handled = !result;
                    if (result)
                    {
                        m_oldText = testString;
                        _xmViewModelEditor._wasChanged = true;
                        _xmViewModelEditor._wasSaved = false;
                    }
                }
            }
            else
            {
                // Input that does not come from an editing TextBox, such as text typed on a cell
                // that is not in edit mode, is swallowed.
                e_.Handled = true;
            }
        }

        ///<summary>
        /// Handles the Text changed event of the text boxes on the datagrid cells.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // After a Ctrl+V in edit mode, the next text change is the paste. The flag is cleared
            // before HandlePastedValue runs, so text it restores raises this handler again along
            // the normal path.
            if (sender is TextBox tb && ValuePastedInEditMode.Equals(false))
            {
                HandleTextBoxValueChange(tb, e);
            }
            else if (sender is TextBox textBx && ValuePastedInEditMode.Equals(true))
            {
                ValuePastedInEditMode = false;
                HandlePastedValue(null, textBx);
                e.Handled = false;
            }
        }
        

        private void HandleTextBoxValueChange(TextBox textBox_, TextChangedEventArgs e_)
        {
            string strText = textBox_.Text;
            bool emptyCheck = string.IsNullOrWhiteSpace(strText);
            bool res = double.TryParse(strText, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out var value);
            // All is true for the empty string, so empty text takes this first branch along with
            // "-" or "--"; both mark the entry invalid.
            bool isMinus = (strText.All(c => c == '-'));
            bool isValueMoreThanTenK = (res ? Math.Abs(value) > 10000 : false);

            if (isMinus)
            {
                e_.Handled = false;
                _xmViewModelEditor.invalidFlag = true;
            }
            else if (emptyCheck || res == false)
            {
                textBox_.TextChanged -= TextBox_TextChanged;
                textBox_.Text = textBox_.Text.Replace(" ", "");
                textBox_.CaretIndex = textBox_.Text.Length;
                textBox_.TextChanged += TextBox_TextChanged;
                e_.Handled = false;
                _xmViewModelEditor.invalidFlag = true;
            }
            else
            {
                // For a parsable value, the text becomes the restore text and the flags follow the
                // 10000 limit; e.g. "10000" clears them and "10000.1" sets both.
                bool result = double.TryParse(strText, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                CultureInfo.CurrentCulture, out var newValue);
                e_.Handled = !result;
                if (result)
                {
                    m_oldText = strText;
                }

                if (!isValueMoreThanTenK)
                {
                    _xmViewModelEditor.invalidFlag = false;
                    _xmViewModelEditor.tenThousandMsgFlag = false;
                }
                else
                {
                    _xmViewModelEditor.invalidFlag = true;
                    _xmViewModelEditor.tenThousandMsgFlag = true;
                }
            }
        }
        /// <summary>
        /// Handles the context menu opening event of the datagrid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // No grid menu opens while any entry is invalid.
            if (_xmViewModelEditor.invalidFlag)
                e.Handled = true;
        }

        /// <summary>
        /// Updates the property grid, when needed, after the selected property item changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PropertyGrid_SelectedPropertyItemChanged(object sender, RoutedPropertyChangedEventArgs<PropertyItemBase> e)
        {
            // The Update requested by the property handlers is deferred to the next change of
            // selected item and done once.
            if (m_isNeedUpdate)
            {
                PropGrid.Update();
                m_isNeedUpdate = false;
            }
        }

        /// <summary>
        /// Hadles the keyboard lost focus event of the datagrid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox oldFocus = e.OldFocus as TextBox;
            if (oldFocus != null)
            {
                // When a cell editor holding a value above 10000 loses keyboard focus, its text
                // goes back to m_initialText before the dialog appears. Nothing is shown while
                // m_isClosing is set.
                bool result = double.TryParse(oldFocus.Text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                CultureInfo.CurrentCulture, out var newValue);
                if (result && (Math.Abs(newValue) > 10000) && m_isClosing == false)
                {
                    CustomMessageBoxWindow customMessageBoxWindow = new CustomMessageBoxWindow((string)Application.Current.Resources["TenThousandValue"],
                                                                            (string)Application.Current.Resources["InvalidValueStr"],
                                                                            MessageBoxButton.OK,
                                                                            MessageBoxImage.Hand);
                    oldFocus.Text = m_initialText;
                    customMessageBoxWindow.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Handles the lost focus event of the datagrid cells.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!_xmViewModelEditor._fromBackCommand)
            {
                if (e.OriginalSource is TextBox textBox)
                {
                    // Empty text or text of only minus signs is replaced by m_oldText, which is
                    // the last parsable text of the cell or the text it had when it got focus.
                    if (textBox.Text == string.Empty || textBox.Text.All(c => c == '-'))
                    {
                        textBox.Text = m_oldText;
                    }
                    // Any text box losing focus here ends the closing state set by Ed1_Closing.
                    m_isClosing = false;
                }

                // After a header click found invalid graph data, the graph is redrawn here once
                // and the flag is set back to true.
                if (!m_isDataValid)
                {
                    m_isDataValid = true;
                    ObservableCollection<ChartRequestInfo> newRequestList = new ObservableCollection<ChartRequestInfo>();
                    newRequestList.Add(new ChartRequestInfo(_xmViewModelEditor.GetHAxisLabels(),
                        _xmViewModelEditor.GetGraphData().Key,
                        ChartLineType.BezierKnotsType));

                    ucGraph.RequestData = newRequestList;
                }
            }
        }
        /// <summary>
        /// Handles the gotfocus event of the datagrid cells.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_GotFocus(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TextBox textBox)
            {
                // Both restore texts start from the focused editor's text; m_oldText then follows
                // valid typing while m_initialText stays.
                m_oldText = textBox.Text;
                m_initialText = textBox.Text;
            }
        }

        /// <summary>
        /// Handles the preview mouse left button down event of the datagrid, which helps in multiple selection of datagrid cells.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var current = (DependencyObject)e.OriginalSource;
            var dg = (tabs1.SelectedItem as TabItem)?.Content as DataGrid;
            if (dg != null)
            {
                while (current != null && !(current is DataGridCell) && !(current is DataGridColumnHeader))
                { current = VisualTreeHelper.GetParent(current); }
                // A press on a cell switches the grid to single selection. A press on a header or
                // anywhere else switches it to extended selection, which lets the header click
                // select a whole column.
                if (current is DataGridCell)
                {
                    dg.SelectionMode = DataGridSelectionMode.Single;
                    // The clicked cell becomes CellInfo, whose column the cell edit plots.
                    _xmViewModelEditor.CellInfo = new DataGridCellInfo((DataGridCell)current);
                }
                else
                {
                    dg.SelectionMode = DataGridSelectionMode.Extended;
                }
            }
        }

        /// <summary>
        /// Set by Ctrl+V while a cell is editing, and consumed by the next TextChanged, which then
        /// treats the new text as pasted.
        /// </summary>
        private bool ValuePastedInEditMode = false;

        private void HandlePastedValue(TextBlock textBlock_ = null, TextBox textBox_ = null)
        {
            double newValue;
            string pastedText = "";

            // A TextBlock means the cell is not in edit mode, and the value comes from the
            // clipboard; otherwise the value is the text already pasted into the TextBox.
            if (textBlock_ != null)
            {
                string clipboardText = Clipboard.GetText();
                char[] delimiters = new char[] { ' ', '\r', '\n' };
                // After splitting on spaces and line breaks, the clipboard must hold exactly one
                // token: "1.5\r\n" is one value, while "1 2" or an empty clipboard is refused with
                // a message and nothing changes.
                var parts = clipboardText.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length != 1)
                {
                    var msgBox = new CustomMessageBoxWindow((string)Application.Current.Resources["TooManyValuesString"],
                                                            (string)Application.Current.Resources["TooManyValuesCaption"],
                                                            MessageBoxButton.OK,
                                                            MessageBoxImage.Hand);
                    msgBox.ShowDialog();
                    return;
                }
                pastedText = parts[0];
            }
            else
            {
                pastedText = textBox_.Text;
            }

            bool valueIsDouble = double.TryParse(pastedText, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                                CultureInfo.CurrentCulture, out newValue);
            // Text that is not a current-culture number is refused. In a TextBox it is replaced by
            // m_oldText with the caret at the end, while a TextBlock is left untouched.
            if (!valueIsDouble)
            {
                var msgBox = new CustomMessageBoxWindow((string)Application.Current.Resources["CopiedValueIsNotANumber"],
                                                        (string)Application.Current.Resources["CopiedValueIsNotANumberCaption"],
                                                        MessageBoxButton.OK,
                                                        MessageBoxImage.Hand);
                msgBox.ShowDialog();
                if (textBox_ != null)
                {
                    textBox_.Text = m_oldText;
                    textBox_.CaretIndex = textBox_.Text.Length;
                }
            }
            else
            {
                // Values above 10000 in magnitude are refused in the same way. Any other value is
                // written to the cell and marks the map as changed and unsaved.
                bool isValueMoreThanTenK = (Math.Abs(newValue) > 10000);
                if (isValueMoreThanTenK)
                {
                    var msgBox = new CustomMessageBoxWindow((string)Application.Current.Resources["TenThousandValue"],
                                                            (string)Application.Current.Resources["InvalidValueStr"],
                                                            MessageBoxButton.OK,
                                                            MessageBoxImage.Hand);
                    msgBox.ShowDialog();
                    if (textBox_ != null)
                    {
                        textBox_.Text = m_oldText;
                        textBox_.CaretIndex = textBox_.Text.Length;
                    }
                }
                else
                {
                    if (textBlock_ != null)
                    {
                        textBlock_.Text = pastedText;
                    }
                    else if (textBox_ != null)
                    {
                        textBox_.Text = pastedText;
                    }

                    _xmViewModelEditor._wasChanged = true;
                    _xmViewModelEditor._wasSaved = false;
                }
            }
        }

        /// <summary>
        /// Handles the keydown event of the datagrid on the keyboard.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridCell_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is DataGridCell cell)
            {
                var textBlock = cell.Content as TextBlock;

                // Only selected cells react. In edit mode, Backspace marks the map as changed, and
                // Ctrl+V only sets ValuePastedInEditMode, so the paste is checked once the text
                // box has taken it.
                if (cell.IsSelected)
                {
                    if (cell.IsEditing)
                    {
                        if (e.Key == Key.Back)
                        {
                            _xmViewModelEditor._wasChanged = true;
                            _xmViewModelEditor._wasSaved = false;
                        }
                        else if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            ValuePastedInEditMode = true;
                        }
                    }
                    else
                    {
                        // Outside edit mode, Ctrl+V pastes one clipboard value into the cell's
                        // TextBlock.
                        if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            HandlePastedValue(textBlock);
                        }
                        else if (e.Key == Key.Back)
                        {
                            // The positions in the first column are never cleared. The text
                            // reaches the row through the two-way binding, and the zeroed cell is
                            // a change and an undo step like an edit.
                            if (cell.Column.DisplayIndex != 0)
                            {
                                textBlock.Text = 0d.ToString("f10");
                                _xmViewModelEditor.DataChanged();
                                _xmViewModelEditor.AddStep();
                            }
                        }  
                    }
                }
            }
        }

        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var src = e.OriginalSource as TextBox;

            // Ctrl+A is swallowed unless focus is in a text box, so inside an editor it still
            // selects text but the grid never receives it.
            if (e.Key == Key.A && Keyboard.Modifiers == ModifierKeys.Control && src == null) // Clipboard related key commands.
            {
                e.Handled = true;
            }
            // Ctrl+V outside a text box runs the view model's paste-replace command and is marked
            // handled. Preview events tunnel from the grid toward the focused element, so handlers
            // further down that are registered without handledEventsToo do not see it.
            if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control && src == null)
            {
                _xmViewModelEditor.OnMenuPasteReplaceCommand(null);
                e.Handled = true;
            }
        }

        private void PropGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in a property editor moves focus to its PropertyItem. The editor then loses
            // keyboard focus, which runs PropGrid_LostKeyboardFocus and settles the value.
            if (e.Key == Key.Return)
            {
                PropertyGridEditorTextBox tb = e.OriginalSource as PropertyGridEditorTextBox;
                if (tb != null)
                {
                    PropertyItem itm = tb.DataContext as PropertyItem;
                    itm.Focus();
                }
            }
        }

        private void PropGrid_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var grid = sender as PropertyGrid;
            var property = grid.SelectedPropertyItem;
            string stringText = e.Text;
            var src = e.OriginalSource as TextBox;
        }

        private void PropGrid_LostFocus(object sender, RoutedEventArgs e)
        {
            // Each loss of focus inside the property grid bubbles up to this handler and refreshes
            // the grid.
            PropGrid.Update();
        }

        private void PropGrid_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // This is skipped while a message box is up, since the box itself takes focus.
            if (!m_msgBoxIsUp)
            {
                // Only a property editor text box losing focus is checked, but the grid is
                // refreshed after any focus loss while no dialog is up.
                PropertyGridEditorTextBox oldFocus = e.OldFocus as PropertyGridEditorTextBox;
                if (oldFocus != null)
                {
                    PropertyItem selectedItem = oldFocus.DataContext as PropertyItem;
                    string valueAsStr = ((CustomPropertyItem)selectedItem).Value as string;
                    // valueAsStr is the item's value as text. isMinus holds for nonempty text made
                    // only of minus signs.
                    bool isMinus = (valueAsStr.All(c => c == '-') && (valueAsStr != string.Empty));

                    if (selectedItem != null)
                    {
                        if (((CustomPropertyItem)selectedItem).Category.Equals("Linearity") && m_changedPropName == selectedItem.PropertyName)
                        {
                            // Range checks run only for the property last recorded by
                            // HandleLinearity or HandleSquareness. valueAsStr is passed by ref so
                            // a restored value replaces it, and the empty-or-minus reset below,
                            // which tests valueAsStr again, then leaves the restore in place.
                            HandleLinearityValidityCheck(selectedItem, ref valueAsStr, isMinus);
                        }
                        else if (((CustomPropertyItem)selectedItem).Category.Equals("Squareness") && m_changedPropName == selectedItem.PropertyName)
                        {
                            HandleSquarenessValidityCheck(selectedItem, ref valueAsStr, isMinus);
                        }

                        // An entry left empty or holding only minus signs is reset. Linearity
                        // items with PropertyOrder up to 3 get "1", and later Linearity items and
                        // all other categories get "0". Only the Linearity and Squareness resets
                        // request an update and send a message, both carrying p.
                        if (valueAsStr == string.Empty || valueAsStr.All(c => c == '-'))
                        {
                            if (((CustomPropertyItem)selectedItem).Category.Equals("Linearity"))
                            {
                                ((CustomPropertyItem)selectedItem).Value = ((CustomPropertyItem)selectedItem).PropertyOrder <= 3 ? "1" : "0";
                                m_isNeedUpdate = true;
                                Mediator.Instance.NotifyColleagues(ViewModelMessages.LinearFactorPropertyChanged, p);
                            }
                            else
                            {
                                ((CustomPropertyItem)selectedItem).Value = "0";
                                if (((CustomPropertyItem)selectedItem).Category.Equals("Squareness"))
                                {
                                    m_isNeedUpdate = true;
                                    Mediator.Instance.NotifyColleagues(ViewModelMessages.SquarenessPropertyChanged, p);
                                }
                            } 
                        }
                    }
                }
                PropGrid.Update();
            }
        }

        private void HandleSquarenessValidityCheck(PropertyItem selectedItem_, ref string value_, bool isMinus_)
        {
            // Items with PropertyOrder 4 or more are checked; lower ones are always reported.
            if (((CustomPropertyItem)selectedItem_).PropertyOrder >= 4)
            {
                // A failed range check, an empty entry or a minus-only entry shows the message. It
                // then restores squarness[PropertyOrder - 4] from the map data, converted back to
                // arc seconds with four decimals; e.g. order 4 reads index 0 and order 6 reads
                // index 2.
                if ((!m_isPropertyGridDataValid || value_ == string.Empty) || isMinus_)
                {
                    CustomMessageBoxWindow msgBox = new CustomMessageBoxWindow((string)Application.Current.Resources["TenThousandValueSquareness"],
                                                 (string)Application.Current.Resources["InvalidValueStr"],
                                                 MessageBoxButton.OK,
                                                 MessageBoxImage.Hand);
                    msgBox.ShowDialog();

                    ((CustomPropertyItem)selectedItem_).Value =
                                    _xmViewModelEditor._mapData.squarness[((CustomPropertyItem)selectedItem_).PropertyOrder - 4].MicronsPerMeterToArcSeconds().ToString("f4");
                    value_ = ((CustomPropertyItem)selectedItem_).Value as string;
                    // The restored value counts as valid again, so the next item's check starts
                    // from true.
                    m_isPropertyGridDataValid = true;
                    m_isNeedUpdate = true;

                    Mediator.Instance.NotifyColleagues(ViewModelMessages.SquarenessPropertyChanged, p);
                }
                else if (m_isPropertyGridDataValid)
                {
                    // A valid entry is reported only when p has a nonempty name.
                    if ((string)p.Name != string.Empty)
                    {
                        m_isNeedUpdate = true;
                        Mediator.Instance.NotifyColleagues(ViewModelMessages.SquarenessPropertyChanged, p);
                    }
                }
            }
            else
            {
                m_isNeedUpdate = true;
                Mediator.Instance.NotifyColleagues(ViewModelMessages.SquarenessPropertyChanged, p);
            }
        }

        private void HandleLinearityValidityCheck(PropertyItem selectedItem_, ref string value_, bool isMinus_)
        {
            if (((CustomPropertyItem)selectedItem_).PropertyOrder <= 3)
            {
                // An invalid range result, an empty entry or a lone minus shows the message and
                // restores the first entry of the _mapData.operationFactors row the configuration
                // shows: row PropertyOrder - 1 for LK (order 1 reads row 0), and rows 0, 7 and 14
                // for Zeiss. It is written as text, as the configuration's Fill writes it.
                if ((!m_isPropertyGridDataValid || value_ == string.Empty) || isMinus_)
                {
                    CustomMessageBoxWindow msgBox = new CustomMessageBoxWindow((string)Application.Current.Resources["TenThousandValueLinearity"],
                                                 (string)Application.Current.Resources["InvalidValueStr"],
                                                 MessageBoxButton.OK,
                                                 MessageBoxImage.Hand);
                    msgBox.ShowDialog();

                    // Worked rows: for the type that multiplies by 7, PropertyOrder 3 gives (3 -
                    // 1) * 7 = 14; for the other type, order 2 gives row 1. The first entry is
                    // rounded to 8 decimals, e.g. 1.000000012 becomes 1.00000001, and formatted in
                    // the current culture.
                    int row = (((CustomPropertyItem)selectedItem_).PropertyOrder - 1) * (_xmViewModelEditor._type == ControllerType.EZeissCAA ? 7 : 1);
                    ((CustomPropertyItem)selectedItem_).Value = Math.Round((decimal)_xmViewModelEditor._mapData.operationFactors[row][0], 8).ToString();
                    value_ = ((CustomPropertyItem)selectedItem_).Value as string;
                    m_isPropertyGridDataValid = true;
                    m_isNeedUpdate = true;
                    
                    Mediator.Instance.NotifyColleagues(ViewModelMessages.LinearFactorPropertyChanged, p);
                }
                else if (m_isPropertyGridDataValid)
                {
                    if ((string)p.Name != string.Empty)
                    {
                        m_isNeedUpdate = true;
                        Mediator.Instance.NotifyColleagues(ViewModelMessages.LinearFactorPropertyChanged, p);
                    }
                }
            }
            else
            {
                // Items after the third are not range-checked here; they are reported whenever p
                // has a nonempty name.
                if ((string)p.Name != string.Empty)
                {
                    m_isNeedUpdate = true;
                    Mediator.Instance.NotifyColleagues(ViewModelMessages.LinearFactorPropertyChanged, p);
                }
            }
        }

        private void PropGrid_Initialized(object sender, EventArgs e)
        {

        }

        private void PropGrid_PreparePropertyItem(object sender, PropertyItemEventArgs e)
        {
            
        }

        private void PropGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Every context menu in the property grid is suppressed.
            e.Handled = true;
        }

        private void DataGridCell_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var src = e.Source as TextBox;

            // When the right click lands on a cell's editing TextBox, that box's ContextMenu
            // property is cleared.
            if(src != null)
            {
                src.ContextMenu = null;
            }
        }

        #endregion
    }
}
