/*
 * Backs the wizard page where the user picks one of four controller models, and MapType decides
 * whether the four slots mean the CMMC and UC models or the BS and DEA models. ChooseModelCommand
 * stores the pick in controllerModel, and the RButton and Option getters read it and MapType to
 * show the choice and its labels. Update starts each visit from the wizard's Model. AskForSave
 * commits the pick through UpdateModel, which writes Model and MapType, restores any remembered
 * connection and recomputes NextPage. SetNextPage runs at construction and again after a pick,
 * routing to the connect, transfer or connection type page.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using DalnoVel.Commands;
using static DalnoVel.Commands.Globals;
using DalnoVel.Properties;
using DalnoVel.Utils;
using DalnoVel.ViewModels.Pages.Base;

namespace DalnoVel.ViewModels.Pages
{
    /// <summary>
    /// Wizard page for picking the controller model. The same four choices stand for Mitutoyo
    /// models or for B&amp;S/Dea models, depending on MapType.
    /// </summary>
    class XmViewModelSelectMapTypePage : XmViewModelPageBase
    {
        /// <summary>
        /// The page's own pick. It reaches the shared Model only in UpdateModel, so leaving without
        /// AskForSave discards it.
        /// </summary>
        public ControllerModel controllerModel = ControllerModel.Undefined; 
        private void OnChooseModel(object num)
        {
            // The command parameter arrives as an object and is read through its text, so both 2
            // and "2" select slot 2 (UC200 or BS_DC_FDC). Text that is not a number throws
            // FormatException.
            switch (int.Parse(num.ToString(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture))
            {
                case 1:
                    {
                        controllerModel = MapType == DalnoVelWrapper.ControllerType.Mitutoyo ? ControllerModel.CMMC : ControllerModel.BS_B3C_FB2;                      
                        break;
                    }

                case 2:
                    {
                        controllerModel = MapType == DalnoVelWrapper.ControllerType.Mitutoyo ? ControllerModel.UC200 : ControllerModel.BS_DC_FDC;                      
                        break;
                    }

                case 3:
                    {
                        controllerModel = MapType == DalnoVelWrapper.ControllerType.Mitutoyo ? ControllerModel.UC100 : ControllerModel.DEA_B3C_FB2;                      
                        break;
                    }

                case 4:
                    {
                        controllerModel = MapType == DalnoVelWrapper.ControllerType.Mitutoyo ? ControllerModel.UC400 : ControllerModel.DEA_DC_FDC_RC1;                      
                        break;
                    }

              

                // Numbers outside 1 to 4 keep the earlier pick.
                default:
                    break;
            }
        }
        public ICommand ChooseModelCommand
        {
            get
            {
                // A new command object is created on every read.
                return new XmRelayCommand(this.OnChooseModel);

            }
        }
        public bool RButton1
        {
            get
            {
                // Undefined counts as the first option, so a page with no pick shows slot 1 as
                // checked, and UpdateModel relies on this.
                if (controllerModel == ControllerModel.CMMC || controllerModel == ControllerModel.Undefined)
                    return true;
                if (controllerModel == ControllerModel.BS_B3C_FB2)
                {
                    return true;
                }
                return false;
            }
        }

        public bool RButton3
        {
            get
            {
                // Each of slots 2 to 4 is true for its member of either family, so Undefined
                // leaves all three unchecked.
                if (controllerModel == ControllerModel.UC100)
                {
                    return true;
                }
                if (controllerModel == ControllerModel.DEA_B3C_FB2)
                {
                    return true;
                }
                return false;
            }
        }
        


        public bool RButton2
        {
            get
            {
                if (controllerModel == ControllerModel.UC200 )
                {
                    return true;
                }

                if (controllerModel == ControllerModel.BS_DC_FDC)
                {
                    return true;
                }
                return false;
               
            }
        }
        public bool RButton4
        {
            get
            {
                if (controllerModel == ControllerModel.UC400)
                {
                    return true;
                }
                if (controllerModel == ControllerModel.DEA_DC_FDC_RC1)
                {
                    return true;
                }
                return false;
            }
        }
      

        public string Option1
        {
            get
            {
                // The labels follow MapType only and do not depend on the current pick.
                return MapType == DalnoVelWrapper.ControllerType.Mitutoyo ? "CMMC" : "B&S B3C/FB2";
            }
        }

        public string Option2
        {
            get
            {
                return MapType == DalnoVelWrapper.ControllerType.Mitutoyo ? "UC-200" : "B&S DC/FDC";
            }
        }
        public string Option3
        {
            get
            {
                return MapType == DalnoVelWrapper.ControllerType.Mitutoyo ? "UC-100" : "Dea B3C/FB2";
            }
        }
        public string Option4
        {
            get
            {
                return MapType == DalnoVelWrapper.ControllerType.Mitutoyo ? "UC-400" : "Dea DC/FDC/RC1";
            }
        }
        public Visibility MoreOptionsVisible
        {
            get
            {
                // Visible for the listed map types and Hidden otherwise; Hidden still keeps the
                // space in the layout.
                return MapType == DalnoVelWrapper.ControllerType.Mitutoyo || MapType == DalnoVelWrapper.ControllerType.EHexagonBSDEA || MapType == DalnoVelWrapper.ControllerType.EHexagonBSDEA ? Visibility.Visible : Visibility.Hidden;
            }
          
        }
       
        public XmViewModelSelectMapTypePage()
        {
           
            Progress = 30;
            HelpPageIndex = (int)Commands.Globals.PageIndexes.SelectMapTypePageIndex;
            // Runs with whatever scenario, map type and connection state the base page holds at
            // construction, and UpdateModel runs it again after a pick.
            SetNextPage(); 
        }

        internal override bool IsPageValid()
        {
            return true;
        }

        public override bool AskForSave()
        {
            // Outside OpenLocal the page never blocks moving on.
            bool val = true;
            if (ActiveScenario == Scenario.OpenLocal)
            {
                // A failed map load is returned as false, but UpdateModel below still runs and
                // commits the model.
                val = GetDownloadedMap();
            }

            UpdateModel();
            return val;
        }
        private void SetNextPage()
        {
            // Mitutoyo always goes to ConnectPage. Other types skip the connection type page
            // when connection details are already known. In the Update scenario NextPage keeps its
            // earlier value.
            if (ActiveScenario == Scenario.Undefined || ActiveScenario == Scenario.OpenLocal)
            {
                NextPage = MapType == DalnoVelWrapper.ControllerType.Mitutoyo ? Commands.Globals.PageIndexes.ConnectPage : _hasConnectionDetails ? Commands.Globals.PageIndexes.TransferMapPage : Commands.Globals.PageIndexes.ConnTypePageIndex;
            }
            else if (ActiveScenario != Scenario.Update)
            {

                NextPage = MapType == DalnoVelWrapper.ControllerType.Mitutoyo ? Commands.Globals.PageIndexes.ConnectPage : _hasConnectionDetails ? Commands.Globals.PageIndexes.TransferMapPage : Commands.Globals.PageIndexes.ConnTypePageIndex;
            }
            XmLogger.Logger.Debug("Current page: 2 ,Next page: " + (int)NextPage);
        }

        public override void Update()
        {
            base.Update();
            // The choice follows the wizard's model: Undefined in a new run, the model chosen when
            // the page is visited again.
            controllerModel = Model;

            // The subtitle is set only for new and OpenLocal runs, and other scenarios keep the
            // subtitle already shown.
            if (ActiveScenario == Scenario.Undefined || ActiveScenario == Scenario.OpenLocal)
            {
                Subtitle = MapType == DalnoVelWrapper.ControllerType.Mitutoyo ? (string)Application.Current.Resources["DownloadMapMitSubTitle"] : (string)Application.Current.Resources["DownloadMapHexSubTitle"];
            }

           // OpenLocal puts progress at 90, and every other scenario puts it at 30, the same value
           // the constructor sets.
           if (ActiveScenario == Scenario.OpenLocal)
                Progress = 90;
           else
                Progress = 30;
          
        }

        /// <summary>
        /// Commits the pick to the wizard. It writes Model and MapType, hands on a remembered
        /// connection, refreshes MoreOptionsVisible and recomputes NextPage. Because of the
        /// RButton1 rule, controllerModel is never Undefined by the time of the check below.
        /// </summary>
        private void UpdateModel()
        {
            // RButton1 is also true for Undefined, so leaving without a choice stores the first
            // option. For example, with Mitutoyo and nothing picked, the model becomes CMMC.
            controllerModel = RButton1 ? (MapType == DalnoVelWrapper.ControllerType.Mitutoyo ? ControllerModel.CMMC : ControllerModel.BS_B3C_FB2) : controllerModel;
            

            if (controllerModel != ControllerModel.Undefined)
            {
                Model = controllerModel;

                // MapType follows the chosen model's family. Mitutoyo models leave MapType
                // unchanged.
                if (controllerModel == ControllerModel.BS_B3C_FB2 || controllerModel == ControllerModel.BS_DC_FDC)
                {
                    MapType = DalnoVelWrapper.ControllerType.EHexagonBSDEA;
                }
                else if (controllerModel == ControllerModel.DEA_DC_FDC_RC1 || controllerModel == ControllerModel.DEA_B3C_FB2)
                {
                    MapType = DalnoVelWrapper.ControllerType.EHexagonBSDEA;
                }
                // A remembered connection skips the connection type page, so it is handed on here.
                if (RestoreConnectionDetails())
                    SetParameters(_connectionDetails.ConType, _connectionDetails.Ip, _connectionDetails.Port, _connectionDetails.Bps);
                XmLogger.Logger.Debug("Controller model: " + controllerModel + "Map type: " + MapType);
                // MoreOptionsVisible depends on MapType, which may have just changed, so the view
                // is told to read it again.
                OnPropertyChanged("MoreOptionsVisible");
                // Recomputed here because MapType may differ from the value it had when the
                // constructor first set NextPage.
                SetNextPage();
            }

        }

        public override string DisplayName
        {
            get
            {
                return "Configuration";
            }
        }
    }
}
