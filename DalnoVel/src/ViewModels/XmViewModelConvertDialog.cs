/*
 * Collects a target controller type and a file name, hands them to the shared XmViewModelEditor,
 * and asks it to convert. Setting SelectedType recomputes Extension. Update then builds the output
 * path from the save directory, FileName and Extension, and maps the type to a controller model.
 * ConvertCommand always runs Update before Convert, so the editor sees the current choices, and it
 * shows a status message only when the conversion succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using DalnoVel.Commands;
using DalnoVel.Utils;
using DalnoVel.ViewModels.Pages.Base;

namespace DalnoVel.ViewModels
{
    public class XmViewModelConvertDialog : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Lists every value of the ControllersList enum for the view to offer as choices. The list
        /// is rebuilt each time the property is read.
        /// </summary>
        public IEnumerable<XmViewModelPageBase.ControllersList> Controllers
            =>
                Enum.GetValues(typeof(XmViewModelPageBase.ControllersList))
                    .Cast<XmViewModelPageBase.ControllersList>();

        public string Extension { get; set; }

        private string _filename;

        public string FileName
        {
            get => _filename;
            set
            {
                _filename = value;
                OnPropertyChanged("FileName");
            }
        }

        public string StatusText { get; set; }

        private DalnoVelWrapper.ControllerType _selectedType;

        /// <summary>
        /// Extension is refreshed before this property's own notification, so the new extension is
        /// already in place when the view reacts to the type change.
        /// </summary>
        public DalnoVelWrapper.ControllerType SelectedType
        {
            get => _selectedType;
            set
            {
                _selectedType = value;
                UpdateFormat();
                OnPropertyChanged("SelectedType");
            }
        }

        public ICommand ConvertCommand => new XmRelayCommand(DoConvert);

        private void DoConvert(object obj)
        {
            Update();
            // StatusText changes only on success. If Convert returns false, the earlier text
            // stays. Its setter does not notify, so the change is raised explicitly.
            if (_xmViewModelEditor.Convert())
            {
                StatusText = (string)System.Windows.Application.Current.Resources["ConvertSuccess"];
                OnPropertyChanged("StatusText");
            }
        }

        private readonly XmViewModelEditor _xmViewModelEditor;

        public XmViewModelConvertDialog(XmViewModelEditor xmViewModelEditor)
        {
            _xmViewModelEditor = xmViewModelEditor;
        }

        public void Update()
        {
            // Plain concatenation, with nothing inserted between the parts: FileName "part" gives
            // the save directory string followed directly by "part" and then Extension. A path
            // separator can only come from GetSaveDir.
            _xmViewModelEditor.NewName = Utils.Utils.GetSaveDir() + FileName + Extension;
            _xmViewModelEditor.NewType = SelectedType;
            // Only three controller types map to a model. Any other value, including the enum's
            // default, sets NewModel to Undefined.
            switch (SelectedType)
            {
                case DalnoVelWrapper.ControllerType.CMM_C3:
                    {
                        _xmViewModelEditor.NewModel = Globals.ControllerModel.CMMC;
                        break;
                    }
                case DalnoVelWrapper.ControllerType.DEA_B3C:
                    {
                        _xmViewModelEditor.NewModel = Globals.ControllerModel.DEA_B3C_FB2;
                        break;
                    }
                case DalnoVelWrapper.ControllerType.UC_100:
                    {
                        _xmViewModelEditor.NewModel = Globals.ControllerModel.UC100;
                        break;
                    }
                default:
                    {
                        _xmViewModelEditor.NewModel = Globals.ControllerModel.Undefined;
                        break;
                    }
            }
        }

        private void UpdateFormat()
        {
            // The Extension property does not notify on its own, so the change is raised here for
            // the bound view.
            Extension = Utils.Utils.GetExtensionPerType(SelectedType);
            OnPropertyChanged("Extension");
        }


        #region Implementation of PropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
