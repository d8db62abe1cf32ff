using System.Windows;
using DalnoVel.Commands;
using DalnoVel.ViewModels.Pages.Base;
using DalnoVel.Utils;
using DalnoVelWrapper;
using static DalnoVel.Commands.Globals;

namespace DalnoVel.ViewModels.Pages
{
    /// <summary>
    /// The view model for the disclaimer page.
    /// </summary>
    internal class XmViewModelDisclaimerPage : XmViewModelPageBase
    {
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmViewModelDisclaimerPage"/> class.
        /// </summary>
        public XmViewModelDisclaimerPage()
        {
            Progress = 30;
            // This is the default route. Update overrides it for OpenLocal and LkSolberia, and
            // sets it again for the other scenarios.
            NextPage = PageIndexes.DownloadLocationPageIndex;
            HelpPageIndex = 3;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // OpenLocal skips straight to the send-back configuration, so progress jumps to 90.
            if (ActiveScenario == Scenario.OpenLocal)
            {
                NextPage = PageIndexes.ConfigurationPageSendBackIndex;
                Progress = 90;
            }
            else if (ActiveScenario == Scenario.LkSolberia)
            {
                NextPage = PageIndexes.OpenMapPageIndex;
                Progress = 30;
            }
            else
            {
                NextPage = PageIndexes.DownloadLocationPageIndex;
                Progress = 30;
            }

            string id = "DisclaimerTitle";
            // Controller types other than Shef and Y use the generic disclaimer title.
            switch (MapType)
            {
                case ControllerType.Shef:
                    id = "DisclaimerTitleShef";
                    break;
                case ControllerType.EZeissY:
                    id = "DisclaimerTitleZeissY";
                    break;
            }

            Subtitle = (string)Application.Current.Resources[id];
            string textId = "";
            // The text key depends on the controller type. For CMMC, Dea and Canvas it also
            // depends on the model. For example, type Dea with model BS_B3C_FB2 gives
            // "DisclaimerTextDeaFb2", and type CMMC with model UC400 gives "DisclaimerText1C".
            switch (MapType)
            {
                case ControllerType.Mitutoyo:
                    textId = Model == ControllerModel.CMMC ? "DisclaimerText1A" : Model == ControllerModel.UC400 ? "DisclaimerText1C" : "DisclaimerText1B";
                    break;
                case ControllerType.EHexagonBSDEA:
                case ControllerType.Canvas:
                    textId = (Model == ControllerModel.DEA_B3C_FB2) || (Model == ControllerModel.BS_B3C_FB2) ? "DisclaimerTextDeaFb2" : "DisclaimerTextDea";
                    break;
                case ControllerType.Shef:
                    textId = "DisclaimerText3";
                    break;
                case ControllerType.EZeissCAA:
                    textId = "DisclaimerTextZeiss";
                    break;
                case ControllerType.EZeissY:
                    textId = "DisclaimerTextZeissY";
                    break;
                default:
                    // Controller types not listed fall back to the resource key "d".
                    textId = "d";
                    break;
            }
            Text = (string)Application.Current.Resources[textId];
            XmLogger.Logger.Debug("Current page: 3 ,Next page: " + (int)NextPage);
            // Text is a plain auto-property, so the view is told of both new strings here.
            OnPropertyChanged("Subtitle");
            OnPropertyChanged("Text");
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

        public override string DisplayName => "Disclaimer";
    }
}
