using System.Globalization;
using System.Windows;
using System.Windows.Input;
using DalnoVel.Commands;
using DalnoVel.ViewModels.Pages.Base;
using static DalnoVel.Commands.Globals;

namespace DalnoVel.ViewModels.Pages
{
    /// <summary>
    /// The view model for the types of calibrations.
    /// </summary>
    internal class XmViewModelCalibTypePage : XmViewModelPageBase
    {
        #region Properties

        public bool RButton1 { get; set; }

        public bool RButton2 { get; set; }

        public bool RButton3 { get; set; }

        public Visibility ShowThirdOption { get; set; }

        #endregion

        #region Commands

        public ICommand ChooseCalibrationCommand => new Commands.XmRelayCommand(OnChooseCalibration);

        #endregion

        /// <summary>
        /// Called when a calibration type is chosen.
        /// </summary>
        /// <param name="num">The number.</param>
        private void OnChooseCalibration(object num)
        {
            // The command parameter must be a string, or the cast throws. With AllowDecimalPoint,
            // int.Parse accepts "2.0" but rejects "2.5". The decimal separator follows the current
            // culture.
            var index = int.Parse((string)num, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
            // Values other than 1, 2 and 3 leave NextPage as it was.
            switch (index)
            {
                case 1:
                    NextPage = PageIndexes.SixParamsCalibPageIndex;
                    break;
                case 2:
                    NextPage = PageIndexes.EditMapPageIndex;
                    break;
                case 3:
                    NextPage = PageIndexes.SendBackTypePageIndex;
                    break;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmViewModelCalibTypePage"/> class.
        /// </summary>
        public XmViewModelCalibTypePage()
        {
            Progress = 60;

            HelpPageIndex = 6;
            // The default selection matches the default NextPage, the six-parameter calibration.
            RButton1 = true;
            NextPage = PageIndexes.SixParamsCalibPageIndex;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // The third option exists only for OpenLocal. In other scenarios the selection and the
            // route are moved back to the first option, so a hidden option cannot stay selected.
            ShowThirdOption = ActiveScenario == Scenario.OpenLocal ? Visibility.Visible : Visibility.Collapsed;
            if (ActiveScenario != Scenario.OpenLocal)
            {
                RButton3 = false;
                RButton2 = false;
                RButton1 = true;
                NextPage = PageIndexes.SixParamsCalibPageIndex;
                // The RButton properties raise no change notification themselves, so the view sees
                // the reset only through these explicit calls.
                OnPropertyChanged("RButton3");
                OnPropertyChanged("RButton2");
                OnPropertyChanged("RButton1");
            }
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

        public override string DisplayName => "CalibType";
    }
}
