using DalnoVel.ViewModels.Pages.Base;
using static DalnoVel.Commands.Globals;

namespace DalnoVel.ViewModels.Pages
{
    /// <summary>
    /// The squareness calibration page: the view takes the entries, and the wizard goes on to the
    /// send-back page.
    /// </summary>
    internal class XmViewModelCalibSquarePage : XmViewModelPageBase
    {
        public XmViewModelCalibSquarePage()
        {
            Progress = 60;
            HelpPageIndex = 8;
            NextPage = PageIndexes.SendBackTypePageIndex;
        }

        internal override bool IsPageValid()
        {
            return true;
        }

        public override string DisplayName => "CalibSquare";
    }
}
