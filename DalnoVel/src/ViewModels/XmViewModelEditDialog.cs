/*
 * Builds the rows (current value, new value, position) shown in an edit dialog, along with OK and
 * Cancel commands that close the window with a true or false result. One constructor parses typed
 * strings and applies a RightMenuOperation to each row. The other copies numeric factors
 * unchanged. Both take their row count from the shortest of their three input arrays, and a row
 * whose conversion throws is logged and dropped rather than stopping the rest.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using DalnoVel.Commands;
using System.Windows;
using DalnoVel.Editor;
using DalnoVel.Utils;
using DalnoVel.Models;

namespace DalnoVel.ViewModels
{
    public class XmViewModelEditDialog : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Filled only by the constructors, with one RightMenuData per row that converted without
        /// an exception.
        /// </summary>
        public ObservableCollection<Globals.RightMenuData> Data { get; set; }

        public int SelectedIndex { get; set; }
        public DataGridCellInfo CellInfo { get; set; }

        public string UpdateCaption { get; set; }

        public ICommand OKCommand => new XmRelayCommand(OnOK);

        private void OnOK(object obj)
        {
            if (obj is System.Windows.Window win)
            {
                win.DialogResult = true;
                win.Close();
            }
        }

        public ICommand CancelCommand => new XmRelayCommand(OnCancel);

        private void OnCancel(object obj)
        {
            if (obj is System.Windows.Window win)
            {
                win.DialogResult = false;
                win.Close();
            }
        }

        private DalnoVel.Editor.BaseMapConfiguration _config;
        private Globals.RightMenuOperation _operation = Globals.RightMenuOperation.None;

        public BaseMapConfiguration Config
        {
            get => _config;
            set { _config = value; OnPropertyChanged("Config"); }
        }

        /// <summary>
        /// Text path. newValues are parsed and combined with curData according to op, and pos
        /// supplies each row's Position.
        /// </summary>
        public XmViewModelEditDialog(string currentParameter, string[] newValues, double[] curData, double[] pos, Globals.RightMenuOperation op)
        {
            UpdateCaption = currentParameter;
            _operation = op;
            Data = new System.Collections.ObjectModel.ObservableCollection<DalnoVel.Commands.Globals.RightMenuData>();

            // Extra entries in the longer arrays are ignored. For example, lengths 5, 3 and 4 give
            // 3 rows.
            var rowCount = Math.Min(newValues.Length, Math.Min(curData.Length, pos.Length));


            if(_operation == Globals.RightMenuOperation.AddReverse ||
                _operation == Globals.RightMenuOperation.ReplaceReverse)
            {
                // The whole caller array is reversed in place, so the caller also sees the new
                // order. The reversal covers the full array, not just the first rowCount entries:
                // {"1","2","3"} with two current values becomes {"3","2","1"}, so the rows get 3
                // and 2.
                Array.Reverse(newValues);
            }

            DirectOperation(newValues, curData, pos, rowCount);
            OnPropertyChanged("Data");
    }

        /// <summary>
        /// Numeric path. There is no operation, so _operation stays None, and each value only
        /// narrows from double to float.
        /// </summary>
        public XmViewModelEditDialog(string currentParameter, double[] newValues, double[] curData, double[] pos)
        {
            UpdateCaption = currentParameter; 
            Data = new System.Collections.ObjectModel.ObservableCollection<DalnoVel.Commands.Globals.RightMenuData>();

            var rowCount = Math.Min(newValues.Length, Math.Min(curData.Length, pos.Length));

            LinearFactorsOperation(newValues, curData, pos, rowCount);
            OnPropertyChanged("Data");

        }

        private void DirectOperation(string[] newValues, double[] curData, double[] pos, int length)
        {
            for (var i = 0; i < length; i++)
            {
                try
                {
                    Globals.RightMenuData entry = new Globals.RightMenuData();

                    // Only a leading sign and a decimal point are allowed, and the current
                    // culture's separator applies. Thousands separators, spaces and exponents make
                    // Parse throw, and so does "1.5" under a comma-decimal culture.
                    entry.NewValue = float.Parse(newValues[i], System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CurrentCulture);
                    entry.CurrentValue = (float)curData[i];
                    entry.Position = (float)pos[i];
                    // Add sums the typed value and the current value, so "0.5" with current 2
                    // gives 2.5. Replace keeps the typed value. ReverseSign turns current 2 into
                    // -2, and Zero gives 0; both ignore the typed value, yet the text must still
                    // parse or the row is dropped. Any other operation keeps the parsed value.
                    if (_operation == Globals.RightMenuOperation.Add || _operation == Globals.RightMenuOperation.AddReverse)
                    {
                        entry.NewValue = entry.NewValue + entry.CurrentValue;
                    }
                    else if (_operation == Globals.RightMenuOperation.Replace || _operation == Globals.RightMenuOperation.ReplaceReverse)
                    {
                        entry.NewValue = entry.NewValue;
                    }
                    else if (_operation == Globals.RightMenuOperation.ReverseSign)
                    {
                        entry.NewValue = -entry.CurrentValue;
                    }
                    else if (_operation == Globals.RightMenuOperation.Zero)
                    {
                        entry.NewValue = 0f;
                    }

                    Data.Add(entry);
                }
                catch (Exception ex) {
                    // A failed row is logged and skipped, so Data can hold fewer rows than length
                    // and later rows move up.
                    DalnoVel.Utils.XmLogger.Logger.Error(ex.Message);
                }
            }
        }

        private void LinearFactorsOperation(double[] newValues, double[] curData, double[] pos, int length)
        {
            for (var i = 0; i < length; i++)
            {
                try
                {
                    Globals.RightMenuData entry = new Globals.RightMenuData();
                    // The cast to float loses precision, and doubles beyond float range become
                    // infinity rather than throwing.
                    entry.NewValue = (float)newValues[i];
                    entry.CurrentValue = (float)curData[i];
                    entry.Position = (float)pos[i];
                    Data.Add(entry);
                }
                catch (Exception ex)
                {
                    DalnoVel.Utils.XmLogger.Logger.Error(ex.Message);
                }
            }
        }

        #region Implementation of PropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
