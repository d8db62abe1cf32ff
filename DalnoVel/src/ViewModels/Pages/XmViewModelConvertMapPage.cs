/*
 * Page view model for converting a map: the user picks a controller type and a file name.
 * AskForSave records the chosen type and builds the map's full path from the save folder, the name
 * and that type's extension. Update resets the type to Fantom and clears the name, so the page
 * stays invalid until a name is entered.
 */
using System.Linq;
using static DalnoVel.Commands.Globals;
using DalnoVel.Utils;
using DalnoVel.ViewModels.Pages.Base;
using DalnoVelWrapper;

namespace DalnoVel.ViewModels.Pages
{
    internal class XmViewModelConvertMapPage : XmViewModelPageBase
    {
        private string _filename;

        public System.Collections.Generic.IEnumerable<ControllerType> Controllers
        {
            get
            {
                var items = System.Enum.GetValues(typeof(ControllerType)).Cast<ControllerType>();
                // Leaves out the enum member whose value is 0, so it is never offered as a choice.
                return items.Where(c => (int)c != 0);
            }
        }

        public string Extension { get; set; }

        public string FileName
        {
            get
            {
                return _filename;
            }
            set
            {
                _filename = value;
                OnPropertyChanged("FileName");
            }
        }

        public XmViewModelConvertMapPage()
        {
            Progress = 30;
            NextPage = PageIndexes.ConfigurationPageConvertIndex;
        }

        public override void Update()
        {
            base.Update();
            HelpPageIndex = 4;
            NextButtonText = (string)System.Windows.Application.Current.Resources["Convert"];
            SelectedType = ControllerType.Fantom;
            // An empty name makes IsPageValid return false.
            FileName = "";
        }

        private void UpdateFormat()
        {
            Extension = Utils.Utils.GetExtensionPerType(SelectedType);
            // Extension's plain setter raises no notification, so the change is announced here.
            OnPropertyChanged("Extension");
        }

        internal override bool IsPageValid()
        {
            return FileName.Length > 0;
        }

        /// <summary>
        /// The map converted is the one of this name and type in the save folder, as the editor's
        /// convert dialog names its maps.
        /// </summary>
        public override bool AskForSave()
        {
            // The extension is recomputed so the path matches the type selected at this moment.
            UpdateFormat();
            MapType = SelectedType;
            // The three strings are joined with no separator added here, so the save folder's own
            // ending decides the result.
            _mapInstance.FullPath = Utils.Utils.GetSaveDir() + FileName + Extension;
            return true;
        }

        public override string DisplayName => "ConvertaMap";
    }
}
