using System.Reflection;
using System.Windows.Forms;
using DalnoVel.Commands;
using DalnoVel.ViewModels.Pages.Base;
using static DalnoVel.Commands.Globals;

namespace DalnoVel.ViewModels.Pages
{
    /// <summary>
    /// The view model for the XmViewModelSixParamsCalibPage.
    /// </summary>
    internal class XmViewModelSixParamsCalibPage : XmViewModelPageBase
    {
        /// <summary>
        /// Gets the map path.
        /// </summary>
        public string MapPath { get; }

        public bool RButton1 { get; set; }

        public bool RButton2 { get; set; }

        #region Commands

        public System.Windows.Input.ICommand ChooseCalibParamsCommand => new Commands.XmRelayCommand(OnChooseCalibrationParams);

        #endregion

        private void OnChooseCalibrationParams(object num)
        {
            // Only RButton1 is read, and the command argument is ignored. Any other choice,
            // RButton2 included, leads to the send-back page.
            NextPage = RButton1
                           ? PageIndexes.CalibSquarePageIndex
                           : PageIndexes.SendBackTypePageIndex;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmViewModelSixParamsCalibPage"/> class.
        /// </summary>
        public XmViewModelSixParamsCalibPage()
        {
            Progress = 60;

            // MapPath is the folder that holds the running assembly. It is fixed once, at
            // construction.
            MapPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // The default option and NextPage agree, so moving on without touching the options
            // takes the square calibration route.
            RButton1 = true;
            NextPage = PageIndexes.CalibSquarePageIndex;
            HelpPageIndex = 8;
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

        public override string DisplayName => "SixParams";
    }
}
