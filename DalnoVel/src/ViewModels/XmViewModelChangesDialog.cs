/*
 * View model for a read-only dialog that shows three old and three new float values side by side
 * under three labels, with an OK command that closes the window as accepted. The constructor takes
 * all six values from one array and picks one of two label sets from isLinear. Every value is
 * fixed after construction.
 */
using System.Windows.Input;
using DalnoVel.Commands;
using DalnoVel.Editor;
using DalnoVel.Utils;
using System.Windows.Controls;
using DalnoVelWrapper;
using DalnoVel.Models;

namespace DalnoVel.ViewModels
{
    public class XmViewModelChangesDialog : System.ComponentModel.INotifyPropertyChanged
    {
        public string LabelX { get; }
        public string LabelY { get; }
        public string LabelZ { get; }

        public float OldX { get; }
        public float OldY { get; }
        public float OldZ { get; }

        public float NewX { get; }
        public float NewY { get; }
        public float NewZ { get; }

        /// <summary>
        /// A new relay command is built each time the property is read. When it runs, it accepts
        /// and closes the window only if that window is passed as the command parameter; any other
        /// parameter does nothing.
        /// </summary>
        public ICommand OKCommand => new XmRelayCommand(OnOK);

        private void OnOK(object obj)
        {
            if (obj is System.Windows.Window win)
            {
                win.DialogResult = true;
                win.Close();
            }
        }

        /// <summary>
        /// data needs at least six entries. Indices 0 to 2 are the old values and 3 to 5 the new
        /// ones, so {1,2,3,4,5,6} gives OldX 1 and NewX 4. A shorter array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public XmViewModelChangesDialog(float[] data, bool isLinear)
        {
            LabelX = isLinear ? "FX" : "XY";
            LabelY = isLinear ? "FY" : "YZ";
            LabelZ = isLinear ? "FZ" : "ZX";

            OldX = data[0];
            OldY = data[1];
            OldZ = data[2];
            NewX = data[3];
            NewY = data[4];
            NewZ = data[5];

            OnPropertyChanged("OldX");
            OnPropertyChanged("OldY");
            OnPropertyChanged("OldZ");
            OnPropertyChanged("NewX");
            OnPropertyChanged("NewY");
            OnPropertyChanged("NewZ");
        }

        #region Implementation of INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
