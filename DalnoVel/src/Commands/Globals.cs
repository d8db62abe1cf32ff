using DalnoVelWrapper;

namespace DalnoVel.Commands
{
    /// <summary>
    /// The wizard's shared enumerations and small data types.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// The wizard's pages. Some steps are named after what they do and lead to the page that
        /// does it, so they share its value. DownloadLocation goes on to the raw values 6 and 7.
        /// ConnTypePage1 and ConnTypePage2 are the help pages of the network and serial connection.
        /// </summary>
        public enum PageIndexes
        {
            WelcomePageIndex = 0,
            SelectMapPageIndex = 1,
            SelectMapTypePageIndex = 2,
            DisclaimerPageIndex = 3,
            ConnectPage = DisclaimerPageIndex,
            TransferMapPage = DisclaimerPageIndex,
            ConnTypePageIndex = 4,
            DownloadLocationPageIndex = 5,
            ConfigurationPageSendBackIndex = 6,
            LocalMapPage = ConfigurationPageSendBackIndex,
            ConfigurationPageIndex = 7,
            ConfigurationPageConvertIndex = ConfigurationPageIndex,
            EditMapPageIndex = 8,
            CalibTypePageIndex = 9,
            SixParamsCalibPageIndex = 10,
            CalibSquarePageIndex = 11,
            SendBackTypePageIndex = 12,
            LastIndex = 13,
            AboutPageIndex = LastIndex,
            OpenMapPageIndex = 14,
            ConvertMapPageIndex = 15,
            CreateMapPageIndex = 16,
            LoginIndex = 17,
            LicensePageIndex = 18,
            ConnTypePage1 = 19,
            ConnTypePage2 = 20
        }

        public enum Scenario
        {
            Undefined,
            Download,
            OpenLocal,
            LkSolberia,
            Update,
            Create
        }

        /// <summary>
        /// The names are written to connections.ini and compared with it, so they stay as spelt.
        /// </summary>
        public enum ControllerModel
        {
            Undefined,
            CMMC,
            UC100,
            UC200,
            UC400,
            BS_B3C_FB2,
            BS_DC_FDC,
            DEA_B3C_FB2,
            DEA_DC_FDC_RC1,
            Zeiss,
            Type4,
            Type5
        }

        /// <summary>
        /// How the controller is reached. A struct, so the pages' static copy is usable unassigned.
        /// </summary>
        public struct ConnectionDetails
        {
            public ConnectionType ConType;
            public bool UseRs2;
            public string Port;
            public int Bps;
            public string Ip;
        }

        /// <summary>
        /// The editor's column operations on pasted values.
        /// </summary>
        public enum RightMenuOperation
        {
            None,
            Add,
            AddReverse,
            Replace,
            ReplaceReverse,
            ReverseSign,
            Zero
        }

        /// <summary>
        /// One row of the edit dialog's preview.
        /// </summary>
        public class RightMenuData
        {
            public float Position { get; set; }
            public float CurrentValue { get; set; }
            public float NewValue { get; set; }
        }
    }
}
